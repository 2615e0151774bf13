/*
 * Opens SQLite databases by file name in the Personal special folder, as synchronous or
 * asynchronous sqlite-net connections.
 */
using BelreMex.Services;
using SQLite;
using System;
using System.IO;
using Application = Android.App.Application;

[assembly: Xamarin.Forms.Dependency(typeof(BelreMex.Droid.Services.SQLiteService))]

namespace BelreMex.Droid.Services
{
    public class SQLiteService : ISQLite
    {
        public SQLiteConnection GetConnection(string dbName)
        {
            var dataBasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), dbName);
            // Each call opens a new connection that the caller owns; true stores DateTime values
            // as ticks.
            return new SQLiteConnection(dataBasePath, true);
        }

        public SQLiteAsyncConnection GetConnectionAsync(string dbName)
        {
            var dataBasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), dbName);
            return new SQLiteAsyncConnection(dataBasePath, true);
        }
    }
}
