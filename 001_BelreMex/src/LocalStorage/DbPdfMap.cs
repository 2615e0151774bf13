/*
 * Stores PdfMapItems rows in a local SQLite file named pdfmap.db3, opened through the ISQLite
 * service that Xamarin DependencyService supplies for the platform. The constructor opens the
 * connection and makes sure the table exists, so the other methods rely on it. GetItems and
 * SaveItem run inside a lock that every instance shares.
 */
using System;
using System.Collections.Generic;
using BelreMex.Items;
using BelreMex.Services;
using SQLite;
using Xamarin.Forms;

namespace BelreMex.LocalStorage
{
    public class DbPdfMap : IDisposable
    {
        private const string DbName = "pdfmap.db3";
        /// <summary>
        /// Static, so it is shared by all DbPdfMap instances rather than held per connection.
        /// </summary>
        static readonly object Locker = new object();
        readonly SQLiteConnection _db;

        public DbPdfMap()
        {
            _db = DependencyService.Get<ISQLite>().GetConnection(DbName);
            // Runs on every construction; sqlite-net creates the table only when it is missing, so
            // existing rows are kept.
            _db.CreateTable<PdfMapItems>();
        }

        public IEnumerable<PdfMapItems> GetItems()
        {
            lock (Locker)
            {
                return _db.Table<PdfMapItems>();
            }
        }

        public void Delete()
        {
            _db.DeleteAll<PdfMapItems>();
        }

        public void InsertAll(List<PdfMapItems> list)
        {
            _db.InsertAll(list);
        }

        /// <summary>
        /// isNew chooses the path: Insert returns its own result, while Update returns the item's
        /// Id.
        /// </summary>
        public int SaveItem(PdfMapItems item, bool isNew)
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
            // Closes the SQLite connection, so this object cannot be used for queries afterwards.
            _db.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
