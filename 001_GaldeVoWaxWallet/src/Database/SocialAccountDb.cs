/*
 * Persists SocialAccount rows in a local SQLite database with the same pattern as the other
 * stores. The constructor blocks until the table exists and resolves the crash logger; after that,
 * callers can list rows, fetch one by ID, save, delete one or delete all. Each method hands back
 * the connection's Task without awaiting it, so a failure inside the query surfaces when the
 * caller awaits. A failure before the Task exists is reported and yields null.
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
    public class SocialAccountDb
    {
        readonly SQLiteAsyncConnection database;

        public ICrashLogger CrashLogger { get; set; }

        public SocialAccountDb(string dbPath)
        {
            database = new SQLiteAsyncConnection(dbPath);
            database.CreateTableAsync<SocialAccount>().Wait();
            // The logger is set here because every catch block calls it.
            CrashLogger = DependencyService.Get<ICrashLogger>();
        }

        public Task<List<SocialAccount>> GeAccountsAsync()
        {
            try
            {
                return database.Table<SocialAccount>().ToListAsync();
            }
            catch (Exception e)
            {
                CrashLogger.Report(e);
                return null;
            }

        }

        public Task<SocialAccount> GetAccountAsync(int id)
        {
            try
            {
                return database.Table<SocialAccount>()
                                .Where(i => i.ID == id)
                                .FirstOrDefaultAsync();
            }
            catch (Exception e)
            {
                CrashLogger.Report(e);
                return null;
            }

        }

        public Task<int> SaveSaveAsync(SocialAccount acc)
        {
            try
            {
                // An ID of 0 inserts a new row, and any other ID updates the row with that ID, so
                // new records must keep ID at 0.
                if (acc.ID != 0)
                {
                    return database.UpdateAsync(acc);
                }
                else
                {
                    return database.InsertAsync(acc);
                }
            }
            catch (Exception e)
            {
                CrashLogger.Report(e);
                return null;
            }

        }


        public Task<int> DeleteAccountAsync(SocialAccount acc)
        {
            try
            {
                return database.DeleteAsync(acc);
            }
            catch (Exception e)
            {
                CrashLogger.Report(e);
                return null;
            }

        }

        public Task<int> DeleteAllAccountsAsync()
        {
            try
            {
                return database.DeleteAllAsync<SocialAccount>();
            }
            catch (Exception e)
            {
                CrashLogger.Report(e);
                return null;
            }

        }
    }
}
