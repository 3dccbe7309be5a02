// A plain stand-in for the SQLite wrapper the game was built with, not the real one: one SQL
// statement (or script) run through Microsoft.Data.Sqlite.
//   Bind(v)      binds the next positional ? parameter (1, 2, 3...).
//   Step()       runs the SQL on its first call, then moves to the next row: true while there is a
//                row, false at the end. SQL without rows (UPDATE, a schema script of several
//                statements) is executed whole and Step returns false.
//   GetInteger / GetString read a column of the current row by name: NULL reads 0 / null, a number
//                read as a string gives its text. An unknown column or no current row throws.
//   Release()    frees the statement.
// SQLite's errors (no such table, syntax...) are thrown as SqliteException with SQLite's message.
using System;
using System.Text;
using Microsoft.Data.Sqlite;

public class SQLiteQuery
{
	SqliteCommand command;
	SqliteDataReader reader;
	bool ended;

	public SQLiteQuery(SQLiteDB db, string sql)
	{
		if (db == null || db.connection == null)
		{
			throw new InvalidOperationException("SQLiteQuery: the database is not open");
		}
		command = db.connection.CreateCommand();
		command.CommandText = NumberParameters(sql);
	}

	public void Bind(int v)
	{
		BindNext(v);
	}

	public void Bind(string v)
	{
		BindNext(v != null ? (object)v : DBNull.Value);
	}

	public bool Step()
	{
		if (ended || command == null)
		{
			return false;
		}
		if (reader == null)
		{
			reader = command.ExecuteReader();
		}
		if (reader.Read())
		{
			return true;
		}
		ended = true;
		reader.Dispose();
		return false;
	}

	public int GetInteger(string col)
	{
		int i = Column(col);
		return reader.IsDBNull(i) ? 0 : reader.GetInt32(i);
	}

	public string GetString(string col)
	{
		int i = Column(col);
		return reader.IsDBNull(i) ? null : reader.GetString(i);
	}

	public void Release()
	{
		if (reader != null)
		{
			reader.Dispose();
			reader = null;
		}
		if (command != null)
		{
			command.Dispose();
			command = null;
		}
		ended = true;
	}

	int Column(string col)
	{
		if (reader == null || ended)
		{
			throw new InvalidOperationException("SQLiteQuery: no current row to read " + col + " from");
		}
		return reader.GetOrdinal(col);
	}

	void BindNext(object value)
	{
		command.Parameters.AddWithValue("?" + (command.Parameters.Count + 1), value);
	}

	/// <summary>Numbers each bare ? outside quotes (?1, ?2...), since the provider binds parameters by name.</summary>
	static string NumberParameters(string sql)
	{
		if (sql.IndexOf('?') < 0)
		{
			return sql;
		}
		StringBuilder result = new StringBuilder(sql.Length + 8);
		int count = 0;
		char quote = '\0';
		for (int i = 0; i < sql.Length; ++i)
		{
			char c = sql[i];
			result.Append(c);
			if (quote != '\0')
			{
				if (c == quote)
				{
					quote = '\0';
				}
			}
			else if (c == '\'' || c == '"')
			{
				quote = c;
			}
			else if (c == '?' && (i + 1 == sql.Length || !char.IsDigit(sql[i + 1])))
			{
				result.Append(++count);
			}
		}
		return result.ToString();
	}
}
