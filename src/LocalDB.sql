-- The local database (LocalDB.db) of offline play: one 'localUser' row per table, or one per map,
-- equipment category and hangar slot. DBManager runs this on first use.
CREATE TABLE IF NOT EXISTS _itemInfo (_id TEXT PRIMARY KEY, _item_01, _item_02, _item_03, _item_04, _item_05);
CREATE TABLE IF NOT EXISTS _mapInfo (_id TEXT PRIMARY KEY, _map_01, _map_02, _map_03, _map_04, _map_05, _map_06, _map_07, _map_08, _map_09, _map_10, _map_11, _map_12, _map_13, _map_14, _map_15, _map_16, _map_17, _map_18, _map_19, _map_20, _map_21, _map_22, _map_23, _map_24, _map_25, _map_26, _map_27, _map_28, _map_29, _map_30);
CREATE TABLE IF NOT EXISTS _mapShmupInfo (_id TEXT PRIMARY KEY, _shmup_01, _shmup_02, _shmup_03, _shmup_04, _shmup_05, _shmup_06, _shmup_07, _shmup_08, _shmup_09, _shmup_10, _shmup_11, _shmup_12, _shmup_13, _shmup_14, _shmup_15, _shmup_16, _shmup_17, _shmup_18, _shmup_19, _shmup_20, _shmup_21, _shmup_22, _shmup_23, _shmup_24, _shmup_25, _shmup_26, _shmup_27, _shmup_28, _shmup_29, _shmup_30, _shmup_31, _shmup_32, _shmup_33, _shmup_34, _shmup_35, _shmup_36, _shmup_37, _shmup_38, _shmup_39, _shmup_40, _shmup_41, _shmup_42, _shmup_43, _shmup_44, _shmup_45, _shmup_46, _shmup_47, _shmup_48, _shmup_49, _shmup_50, _shmup_51, _shmup_52, _shmup_53, _shmup_54, _shmup_55, _shmup_56, _shmup_57, _shmup_58, _shmup_59, _shmup_60);
CREATE TABLE IF NOT EXISTS _userInfo (_id TEXT PRIMARY KEY, _ruby INTEGER, _gold INTEGER, _wing INTEGER, _enchant INTEGER);
CREATE TABLE IF NOT EXISTS _cardInfo (_id TEXT PRIMARY KEY, _card_01, _card_02, _card_03, _card_04, _card_05, _card_06, _card_07, _card_08);
CREATE TABLE IF NOT EXISTS _characterInfo (_id TEXT, _char INTEGER, _exp INTEGER, PRIMARY KEY (_id, _char));
CREATE TABLE IF NOT EXISTS _curCharInfo (_id TEXT PRIMARY KEY, _char INTEGER);
CREATE TABLE IF NOT EXISTS _recordInfo (_id TEXT, _map INTEGER, _distance INTEGER, _score INTEGER, _total INTEGER, PRIMARY KEY (_id, _map));
CREATE TABLE IF NOT EXISTS _equipInfo (_id TEXT, _category INTEGER, _parts TEXT, PRIMARY KEY (_id, _category));
CREATE TABLE IF NOT EXISTS _hangarInfo (_id TEXT, _slot INTEGER, _value INTEGER, PRIMARY KEY (_id, _slot));
