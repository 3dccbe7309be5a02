// A plain stand-in for the SQLite wrapper the game was built with, not the real one: a database
// file opened through Microsoft.Data.Sqlite (unpooled, so Close lets the file go). Open creates
// the file if it is absent; opening again first closes; closing twice is harmless.
// The game's UPDATE statements put text values in double quotes (firstname="..."). The SQLite
// bundled with Microsoft.Data.Sqlite refuses double-quoted string literals by default, so Open
// turns SQLite's own DQS_DML setting on: where no column has that name, "..." is text, as it was
// in the SQLite the game was written against.
using Microsoft.Data.Sqlite;

public class SQLiteDB
{
	internal SqliteConnection connection;

	public void Open(string filename)
	{
		Close();
		SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder
		{
			DataSource = filename,
			Mode = SqliteOpenMode.ReadWriteCreate,
			Pooling = false,
		};
		connection = new SqliteConnection(builder.ToString());
		connection.Open();
		int dqs;
		SQLitePCL.raw.sqlite3_db_config(connection.Handle, SQLitePCL.raw.SQLITE_DBCONFIG_DQS_DML, 1, out dqs);
	}

	public void Close()
	{
		if (connection != null)
		{
			connection.Dispose();
			connection = null;
		}
	}
}
