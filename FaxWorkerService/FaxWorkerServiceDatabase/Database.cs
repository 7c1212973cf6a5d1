/*
 * Opens the service's SQLite database, a file named faxservice.sqlite next to the executable, and
 * offers table setup and column checks on it. Each Database object takes its own connection from
 * the static DbConnection property when it is constructed, uses it in initTabe and checkTable, and
 * releases it in Dispose.
 */
using SQLite;
using System;
using System.Linq;
using System.IO;
using FaxWorkerService;

namespace FaxWorkerServiceDatabase
{
    class Database
    {

        public static SQLiteConnection DbConnection
        {
            get
            {
                try
                {
                    // The true argument is sqlite-net's flag for storing DateTime values as ticks.
                    return new SQLiteConnection(Path.Combine(Path.GetDirectoryName(FaxService.getExePath()), "faxservice.sqlite"), true);
                }
                catch (Exception ex)
                {
                    // Failures are logged, along with the inner exception's message when there is
                    // one, and the property then returns null instead of throwing.
                    FaxService.Log.Fatal("SQLiteConnection Error :" + ex.Message);
                    if (ex.InnerException != null)
                    {
                        FaxService.Log.Fatal("SQLiteConnection Error :" + ex.InnerException.Message);
                    }
                }

                return null;

            }
        }

        private SQLiteConnection _db = DbConnection;


        public void Dispose()
        {
            _db.Dispose();
        }

        public void initTabe<T>()
        {

            string name = typeof(T).Name;

            string sql = string.Format("SELECT name FROM sqlite_master WHERE type='table' AND name='{0}';", name);

            // ExecuteScalar yields null when sqlite_master has no matching row, so CreateTable
            // runs only when no table with the type's name exists yet.
            if (_db.ExecuteScalar<string>(sql) == null)
            {
                _db.CreateTable<T>();
            }


        }

        

        public Boolean checkTable(String name,String field)
        {
            return _db.GetTableInfo(name).Any(x => x.Name.Equals(field));
        }

    }
}
