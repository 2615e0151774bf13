/*
 * Keeps NoticeItems in their own SQLite file. Construction fetches a connection from the ISQLite
 * dependency service and makes sure the table exists. Reads and per-item saves lock on one object
 * shared by every DbNotice, while clearing and bulk insert call the connection directly. Dispose
 * releases the connection.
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
    public class DbNotice : IDisposable
    {
        private const string DbName = "notice.db3";
        private static readonly object Locker = new object();
        private readonly SQLite.SQLiteConnection _db;

        public DbNotice()
        {
            _db = DependencyService.Get<ISQLite>().GetConnection(DbName);
            _db.CreateTable<NoticeItems>();
        }

        public IEnumerable<NoticeItems> GetItems()
        {
            lock (Locker)
            {
                return _db.Table<NoticeItems>();
            }
        }

        /// <summary>
        /// Returns every notice except the one whose Id equals id, so an id that matches nothing
        /// yields the whole table.
        /// </summary>
        public IEnumerable<NoticeItems> GetItems(int id)
        {
            lock (Locker)
            {
                return _db.Table<NoticeItems>().Where(x => x.Id != id);
            }
        }

        public void Delete()
        {
            _db.DeleteAll<NoticeItems>();
        }


        public void InsertAll(List<NoticeItems> list)
        {
            _db.InsertAll(list);
        }

        /// <summary>
        /// With isNew false, Update matches the row by its primary key and item.Id is returned.
        /// With isNew true, the result is the row count from Insert.
        /// </summary>
        public int SaveItem(NoticeItems item, bool isNew)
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
