using UnityEngine;
using System.IO;
using Mono.Data.Sqlite;

/// <summary>
/// The local SQLite database of offline play, LocalDB.db under persistentDataPath. The file and
/// its tables (LocalDB.sql) are made on first use, so the file marks a guest save.
/// </summary>
public class DBManager
{
	SqliteConnection m_Connection;

	public SqliteConnection getConnection
	{
		get
		{
			if (m_Connection == null)
			{
				m_Connection = new SqliteConnection("URI=file:" + Path.Combine(Application.persistentDataPath, "LocalDB.db"));
				m_Connection.Open();
				using (Stream schema = typeof(DBManager).Assembly.GetManifestResourceStream("LocalDB.sql"))
				using (SqliteCommand cmd = new SqliteCommand(new StreamReader(schema).ReadToEnd(), m_Connection))
					cmd.ExecuteNonQuery();
			}
			return m_Connection;
		}
	}

	// A reader over the query's rows, or null when it gives none.
	public SqliteDataReader ExecuteQuery(string _query)
	{
		SqliteDataReader reader = new SqliteCommand(_query, getConnection).ExecuteReader();
		if (reader.HasRows)
			return reader;
		reader.Close();
		return null;
	}

	public SqliteDataReader ReadFullTable(string _tableName)
	{
		return new SqliteCommand("SELECT * FROM " + _tableName, getConnection).ExecuteReader();
	}

	// Adds a row of values in column order and gives back the table.
	public SqliteDataReader InsertInto(string _tableName, object[] _values)
	{
		SqliteCommand cmd = new SqliteCommand(string.Empty, getConnection);
		string names = string.Empty;
		for (int i = 0; i < _values.Length; i++)
		{
			names += (i > 0 ? ", @p" : "@p") + i;
			cmd.Parameters.AddWithValue("@p" + i, _values[i]);
		}
		cmd.CommandText = string.Format("INSERT INTO {0} VALUES ({1})", _tableName, names);
		cmd.ExecuteNonQuery();
		return ReadFullTable(_tableName);
	}

	public void CloseSqlConnection()
	{
		if (m_Connection != null)
			m_Connection.Close();
		m_Connection = null;
	}
}
