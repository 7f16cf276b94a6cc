global using Protocol;
global using ProtocolBufferData;
global using Network;
