using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using PELRILOR.Rugby.GameEvents;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// Writes a database to a save file and reads one back, on this desktop build a file in the
    /// game's data folder. Each save fires SaveStart then SaveComplete, each load LoadStart then
    /// LoadComplete, carrying the file type and the result; FrontEndDataManager shows the popup
    /// the result calls for. A save or load that finds the data folder gone also fires
    /// SystemStorageRemoved.
    /// </summary>
    public static class StorageManager
    {
        public enum LoadCompleteResult
        {
            SUCCESS,
            INVALID,
            FAILED_NO_STORAGE,
            FAILED_CORRUPTED,
            FAILED_ACCESS_DENIED,
            FAILED_FILE_DOES_NOT_EXIST,
            FAILED_NOT_DATA_OWNER,
            FAILED_STORAGE_REMOVED_DURING_LOAD,
        }

        public enum SaveCompleteResult
        {
            SUCCESS,
            INVALID,
            FAILED_GENERIC,
            FAILED_NOT_ENOUGH_STORAGE,
            FAILED_STORAGE_REMOVED_DURING_SAVE,
        }

        /// <summary>SQLite's result code for a full disk.</summary>
        private const int SQLITE_FULL = 13;

        /// <summary>
        /// Writes the whole of db to path (through a temporary file, so a failed save leaves the
        /// old file as it was).
        /// </summary>
        public static SaveCompleteResult SaveDatabase(SQLiteDB db, string path, SaveComplete.FileType type)
        {
            FireEvent(new SaveStart());

            SaveCompleteResult result = SaveCompleteResult.SUCCESS;
            string temporaryPath = path + ".tmp";
            try
            {
                File.Delete(temporaryPath);
                DatabaseManager.Execute(db, "VACUUM INTO ?;", temporaryPath);
                File.Delete(path);
                File.Move(temporaryPath, path);
            }
            catch (DirectoryNotFoundException)
            {
                result = SaveCompleteResult.FAILED_STORAGE_REMOVED_DURING_SAVE;
            }
            catch (System.Data.Common.DbException e)
            {
                result = (e.ErrorCode == SQLITE_FULL) ? SaveCompleteResult.FAILED_NOT_ENOUGH_STORAGE : SaveCompleteResult.FAILED_GENERIC;
            }
            catch (Exception)
            {
                result = SaveCompleteResult.FAILED_GENERIC;
            }

            FinishSave(type, result);
            return result;
        }

        /// <summary>
        /// Fires the start and end of a save made in place (the profile database writes straight
        /// to its file): SUCCESS when it was written, FAILED_GENERIC when not.
        /// </summary>
        public static SaveCompleteResult ConfirmSave(bool written, SaveComplete.FileType type)
        {
            FireEvent(new SaveStart());
            SaveCompleteResult result = written ? SaveCompleteResult.SUCCESS : SaveCompleteResult.FAILED_GENERIC;
            FinishSave(type, result);
            return result;
        }

        /// <summary>
        /// Replaces the rows of every table of db that the save file at path also holds with the
        /// save's rows. A missing file, a file that is not a database or one that holds none of
        /// db's tables changes nothing.
        /// </summary>
        public static LoadCompleteResult LoadDatabase(SQLiteDB db, string path, LoadComplete.FileType type)
        {
            FireEvent(new LoadStart());

            LoadCompleteResult result = LoadCompleteResult.SUCCESS;
            if (!File.Exists(path))
            {
                result = Directory.Exists(Path.GetDirectoryName(path)) ? LoadCompleteResult.FAILED_FILE_DOES_NOT_EXIST : LoadCompleteResult.FAILED_STORAGE_REMOVED_DURING_LOAD;
            }
            else
            {
                try
                {
                    result = CopyTables(db, path);
                }
                catch (UnauthorizedAccessException)
                {
                    result = LoadCompleteResult.FAILED_ACCESS_DENIED;
                }
                catch (Exception)
                {
                    result = LoadCompleteResult.FAILED_CORRUPTED;
                }
            }

            if (result == LoadCompleteResult.FAILED_STORAGE_REMOVED_DURING_LOAD)
            {
                FireEvent(new SystemStorageRemoved());
            }
            FireEvent(new LoadComplete { Type = type, Result = result });
            return result;
        }

        /// <summary>
        /// Fires the start and end of a load whose result is already known.
        /// </summary>
        public static void ReportLoad(LoadComplete.FileType type, LoadCompleteResult result)
        {
            FireEvent(new LoadStart());
            FireEvent(new LoadComplete { Type = type, Result = result });
        }

        private static LoadCompleteResult CopyTables(SQLiteDB db, string path)
        {
            DatabaseManager.Execute(db, "ATTACH DATABASE ? AS saved;", path);
            try
            {
                List<string> tables = new List<string>();
                SQLiteQuery query = new SQLiteQuery(db, "SELECT name FROM saved.sqlite_master WHERE type = 'table'" +
                                                        " AND name IN (SELECT name FROM main.sqlite_master WHERE type = 'table');");
                try
                {
                    while (query.Step())
                    {
                        tables.Add(query.GetString("name"));
                    }
                }
                finally
                {
                    query.Release();
                }

                if (tables.Count == 0)
                {
                    return LoadCompleteResult.FAILED_CORRUPTED;
                }

                StringBuilder script = new StringBuilder("BEGIN;");
                foreach (string table in tables)
                {
                    string name = "\"" + table.Replace("\"", "\"\"") + "\"";
                    script.Append(" DELETE FROM main.").Append(name).Append(";");
                    script.Append(" INSERT INTO main.").Append(name).Append(" SELECT * FROM saved.").Append(name).Append(";");
                }
                script.Append(" COMMIT;");

                try
                {
                    DatabaseManager.Execute(db, script.ToString());
                }
                catch (Exception)
                {
                    DatabaseManager.Execute(db, "ROLLBACK;");
                    throw;
                }
                return LoadCompleteResult.SUCCESS;
            }
            finally
            {
                DatabaseManager.Execute(db, "DETACH DATABASE saved;");
            }
        }

        private static void FinishSave(SaveComplete.FileType type, SaveCompleteResult result)
        {
            if (result == SaveCompleteResult.FAILED_STORAGE_REMOVED_DURING_SAVE)
            {
                FireEvent(new SystemStorageRemoved());
            }
            FireEvent(new SaveComplete { Type = type, Result = result });
        }

        private static void FireEvent<T>(T e) where T : Event
        {
            if (GameEventManager.Exists())
            {
                GameEventManager.Instance.FireEvent(e);
            }
        }
    }
}
