/*
 * Stores AccountModel rows in a local SQLite file through an async connection. The constructor
 * opens the connection, blocks until the table exists, and fetches a crash logger from the
 * Xamarin.Forms dependency service, so every later method can assume the table is there. Each
 * method returns the connection's Task directly. Only an exception thrown while creating that Task
 * is caught, reported and turned into a null return.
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
    public class AccountDb
    {
        readonly SQLiteAsyncConnection database;

        public ICrashLogger CrashLogger { get; set; }

        public AccountDb(string dbPath)
        {
            database = new SQLiteAsyncConnection(dbPath);
            // Wait blocks the calling thread until the table is created, so no query can run
            // before the table exists.
            database.CreateTableAsync<AccountModel>().Wait();
            CrashLogger = DependencyService.Get<ICrashLogger>();
        }

        public Task<List<AccountModel>> GeAccountsAsync()
        {
            try
            {
                return database.Table<AccountModel>().ToListAsync();
            }
            catch (Exception e)
            {
                CrashLogger.Report(e);
                // Callers receive null instead of a Task here, so awaiting the result without a
                // null check would fail.
                return null;
            }

        }

        public Task<AccountModel> GetAccountAsync(int id)
        {
            try
            {
                return database.Table<AccountModel>()
                                .Where(i => i.ID == id)
                                .FirstOrDefaultAsync();
            }
            catch (Exception e)
            {
                CrashLogger.Report(e);
                return null;
            }

        }

        public Task<int> SaveSaveAsync(AccountModel acc)
        {
            try
            {
                // An ID of 0 marks a row that was never inserted; any other ID updates the
                // matching row.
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


        public Task<int> DeleteAccountAsync(AccountModel acc)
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
                return database.DeleteAllAsync<AccountModel>();
            }
            catch (Exception e)
            {
                CrashLogger.Report(e);
                return null;
            }

        }

    }
}
