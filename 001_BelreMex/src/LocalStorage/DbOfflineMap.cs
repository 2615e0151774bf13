/*
 * Stores OfflineMapItems in a separate SQLite file opened through the ISQLite service, and creates
 * the table when an instance is built. Rows are read in full or looked up by city code. Lookups
 * and saves are serialized by a static lock common to all instances, and Dispose closes the
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelreMex.LocalStorage;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelreMex.Services;
using BelreMex.Items;


namespace BelreMex.LocalStorage
{
    public class DbOfflineMap : IDisposable
    {
        private const string DbName = "offlineMap.db3";
        private static readonly object Locker = new object();
        private readonly SQLite.SQLiteConnection _db;

        public DbOfflineMap()
        {
            _db = DependencyService.Get<ISQLite>().GetConnection(DbName);
            _db.CreateTable<OfflineMapItems>();
        }

        public IEnumerable<OfflineMapItems> GetItems()
        {
            lock (Locker)
            {
                return _db.Table<OfflineMapItems>();
            }
        }

        /// <summary>
        /// Returns the first row with a matching CityCode, or null when none matches, such as for
        /// an unknown code.
        /// </summary>
        public OfflineMapItems GetOneByItem(int cityCode)
        {
            lock (Locker)
            {
                return _db.Table<OfflineMapItems>().Where(x => x.CityCode == cityCode).FirstOrDefault();
            }
        }

        public void Delete()
        {
            _db.DeleteAll<OfflineMapItems>();
        }

        public void InsertAll(List<OfflineMapItems> list)
        {
            _db.InsertAll(list);
        }

        /// <summary>
        /// The update path returns item.CityCode, but the insert path returns the row count from
        /// Insert, so the result only works as a code after an update.
        /// </summary>
        public int SaveItem(OfflineMapItems item, bool isNew)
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
                    return item.CityCode;
                }
            }
        }

        #region destructor

        public void Dispose()
        {
            _db.Dispose();
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
