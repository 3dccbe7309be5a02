using System.IO;
using Xunit;

namespace Tests.Plugins
{
	// The rules of the SQLite wrapper that the game's own SQL relies on.
	public class SqliteWrapperTests
	{
		[Fact]
		public void SchemaScriptRunsWhole_DoubleQuotedTextUpdates_NullsReadAsDefaults()
		{
			string path = Path.Combine(Path.GetTempPath(), "sqlite-wrapper-" + System.Guid.NewGuid() + ".db");
			SQLiteDB db = new SQLiteDB();
			db.Open(path);
			try
			{
				// A script of several statements (as a schema is) runs whole on one Step.
				SQLiteQuery script = new SQLiteQuery(db, "CREATE TABLE players(id INTEGER, firstname TEXT, height INTEGER); INSERT INTO players VALUES(7, 'Ann', NULL);");
				Assert.False(script.Step());
				script.Release();

				// FrontEndDataManager.UpdatePlayers puts text values in double quotes.
				SQLiteQuery update = new SQLiteQuery(db, "UPDATE players SET firstname=\"O\"\"Neil\" WHERE id=7;");
				update.Step();
				update.Release();

				SQLiteQuery select = new SQLiteQuery(db, "SELECT * FROM players WHERE id=?");
				select.Bind(7);
				Assert.True(select.Step());
				Assert.Equal("O\"Neil", select.GetString("firstname"));
				Assert.Equal(0, select.GetInteger("height"));
				Assert.Null(select.GetString("height"));
				Assert.Equal("7", select.GetString("id"));
				Assert.False(select.Step());
				select.Release();
			}
			finally
			{
				db.Close();
				File.Delete(path);
			}
		}
	}
}
