/*
 * Keeps KeyModel rows in a local SQLite file using the same pattern as the account store. The
 * constructor creates the table synchronously and gets a crash logger. Listing returns every row,
 * and saving chooses between insert and update by ID.
 */
using GaldeVo.WaxWallet.Dependencies;
using GaldeVo.WaxWallet.Models;
using SQLite;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.Database
{
    public class KeyDb
    {
        readonly SQLiteAsyncConnection database;

        public ICrashLogger CrashLogger { get; set; }

        public KeyDb(string dbPath)
        {
            database = new SQLiteAsyncConnection(dbPath);
            database.CreateTableAsync<KeyModel>().Wait();
            CrashLogger = DependencyService.Get<ICrashLogger>();
        }

        public Task<List<KeyModel>> GeKeysAsync()
        {
            try
            {
                return database.Table<KeyModel>().ToListAsync();
            }
            catch (Exception e)
            {
                CrashLogger.Report(e);
                // After the error is reported, null is returned in place of a Task.
                return null;
            }

        }   

        public Task<int> SaveSaveAsync(KeyModel key)
        {
            try
            {
                // A nonzero ID means the key was saved before, so it is updated; an ID of 0
                // inserts a new row.
                if (key.ID != 0)
                {
                    return database.UpdateAsync(key);
                }
                else
                {
                    return database.InsertAsync(key);
                }
            }
            catch (Exception e)
            {
                CrashLogger.Report(e);
                return null;
            }

        }
    }
}
