/*
 * Locates the local SQLite database file and creates, empties or drops its three tables. DropData
 * deletes rows but keeps the tables, while DropSchema removes the tables so CreateSchema must run
 * before they are used again.
 */
using System;
using System.IO;
using SQLite;

namespace Pelvario.DeviceInstaller.Services.Data.Local
{
    public class DbProfile
    {
        public const string DbFileName = "DeviceInstaller.db";

        public string GetDbPath()
        {
            string myDocumentsFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            // The file sits in the user's documents folder under the fixed name.
            return Path.Combine(myDocumentsFolder, DbFileName);
        }

        public void CreateSchema(SQLiteConnection db)
        {
            // sqlite-net's CreateTable also adds missing columns to a table that already exists.
            db.CreateTable<AccountEntity>();
            db.CreateTable<DeviceEntity>();
            db.CreateTable<SensorReadingEntity>();
        }

        public void DropData(SQLiteConnection db)
        {
            db.DeleteAll<DeviceEntity>();
            db.DeleteAll<AccountEntity>();
            db.DeleteAll<SensorReadingEntity>();
        }

        public void DropSchema(SQLiteConnection db)
        {
            db.DropTable<DeviceEntity>();
            db.DropTable<AccountEntity>();
            db.DropTable<SensorReadingEntity>();
        }
    }
}
