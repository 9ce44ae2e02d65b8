/*
 * Looks up the platform ISQLite implementation through the Xamarin.Forms DependencyService and
 * keeps the async SQLite connection it returns for the named database file, which repositories
 * then share.
 */
using Xamarin.Forms;
using SQLite;

using System;
using System.IO;

using MobileFramework.DataAccess.Interfaces;

namespace MobileFramework.DataAccess
{
    public class DataAccessContext : IDisposable
    {
        private SQLiteAsyncConnection _connection;

        public DataAccessContext(string dataBaseName)
        {
            // An ISQLite implementation must be registered for the running platform before
            // construction.
            ISQLite db = DependencyService.Get<ISQLite>();
            var path = Path.Combine(db.PathDB, dataBaseName);

            _connection = db.GetConnection(dataBaseName);
        }

        public SQLiteAsyncConnection Connection
        {
            get { return _connection; }
        }

        public void Dispose()
        {
        }
    }
}
