/*
 * Wraps a SQLite database file of GuideItems rows. The constructor gets a connection from the
 * platform ISQLite service and creates the table, so each instance is ready to use. Reads and
 * single saves are serialized by a lock shared across all instances, and callers dispose the
 * instance to close the connection.
 */
using System;
using System.Collections.Generic;
using BelreMex.LocalStorage;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelreMex.Services;
using BelreMex.Items;


namespace BelreMex.LocalStorage
{
    public class DbGuide : IDisposable
    {
        private const string DbName = "guide.db3";
        private static readonly object Locker = new object();
        private readonly SQLite.SQLiteConnection _db;

        public DbGuide()
        {
            _db = DependencyService.Get<ISQLite>().GetConnection(DbName);
            _db.CreateTable<GuideItems>();
        }

        public IEnumerable<GuideItems> GetItems()
        {
            lock (Locker)
            {
                return _db.Table<GuideItems>();
            }
        }

        public void Delete()
        {
            _db.DeleteAll<GuideItems>();
        }

        public void InsertAll(List<GuideItems> list)
        {
            _db.InsertAll(list);
        }

        /// <summary>
        /// Insert returns the row count that sqlite-net reports rather than a key, while the update
        /// path returns item.Id.
        /// </summary>
        public int SaveItem(GuideItems item, bool isNew)
        {
            lock (Locker)
            {
                if (isNew)
                {
                    return _db.Insert(item);
                }
                else
                {
                    _db.Update(item);
                    return item.Id;
                }
            }
        }


        public void Dispose()
        {
            _db.Dispose();
            GC.SuppressFinalize(this);
        }

    }
}
