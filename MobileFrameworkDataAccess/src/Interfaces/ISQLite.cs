/*
 * Platform hook that supplies the database folder and an async connection per SQLite file name.
 */
using SQLite;
using Xamarin.Forms;


namespace MobileFramework.DataAccess.Interfaces
{
    public interface ISQLite
    {
        string PathDB { get; }

        SQLiteAsyncConnection GetConnection(string sqliteFileName);
    }
}
