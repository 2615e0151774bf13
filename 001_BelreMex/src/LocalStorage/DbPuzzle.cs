/*
 * Stores PuzzleItems rows in a local SQLite file named puzzle.db3, reached through the ISQLite
 * service from Xamarin DependencyService. The constructor opens the connection and creates the
 * table when it is absent. Reads can return every row or every row except one Id. Writes either
 * replace the whole set through Delete and InsertAll or save one item by insert or update.
 * GetItems and SaveItem share one static lock across all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelreMex.Items;
using BelreMex.Services;
using SQLite;
using Xamarin.Forms;

namespace BelreMex.LocalStorage
{
    public class DbPuzzle : IDisposable
    {
        private const string DbName = "puzzle.db3";
        static readonly object Locker = new object();
        readonly SQLiteConnection _db;

        public DbPuzzle()
        {
            _db = DependencyService.Get<ISQLite>().GetConnection(DbName);
            _db.CreateTable<PuzzleItems>();
        }

        public IEnumerable<PuzzleItems> GetItems()
        {
            lock (Locker)
            {
                return _db.Table<PuzzleItems>();
            }
        }

        /// <summary>
        /// Filters out the row whose Id equals id; with stored Ids 1, 2 and 3 and id 2, it yields 1
        /// and 3.
        /// </summary>
        public IEnumerable<PuzzleItems> GetItems(int id)
        {
            lock (Locker)
            {
                return _db.Table<PuzzleItems>().Where(x => x.Id != id);
            }
        }

        public void Delete()
        {
            _db.DeleteAll<PuzzleItems>();
        }

        public void InsertAll(List<PuzzleItems> list)
        {
            _db.InsertAll(list);
        }

        /// <summary>
        /// When isNew is true, Insert's own return value comes back; otherwise the row is updated
        /// by its key and item.Id is returned.
        /// </summary>
        public int SaveItem(PuzzleItems item, bool isNew)
        {
            lock (Locker)
            {
                if (isNew)
                {
                    return _db.Insert(item);
                }
                _db.Update(item);
                return item.Id;
            }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
