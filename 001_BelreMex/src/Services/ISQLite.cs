/*
 * Platform supplier of synchronous and asynchronous SQLite connections for a named database.
 */
using SQLite;

namespace BelreMex.Services
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection(string dbName);
        SQLiteAsyncConnection GetConnectionAsync(string dbName);
    }
}
