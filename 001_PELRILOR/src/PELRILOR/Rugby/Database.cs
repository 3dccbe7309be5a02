namespace PELRILOR.Rugby
{
    /// <summary>
    /// Where the shipped game database comes from: the SQL text asset (schema and data) that
    /// DatabaseManager.InitGameDatabase builds the working database file from.
    /// </summary>
    public static class Database
    {
        public const string GameDatabasePath = "Database/GameDatabase";
    }
}
