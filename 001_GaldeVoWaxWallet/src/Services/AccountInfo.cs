using System.Threading.Tasks;

namespace GaldeVo.WaxWallet.Services
{
    public enum ServiceStatus
    {
        Success,
        Error
    }

    /// <summary>
    /// What a service call gives: its status, the error text when it failed, and its result.
    /// </summary>
    public class ServiceResult<T>
    {
        public ServiceStatus Status { get; set; }
        public string ErrorMessage { get; set; }
        public T Result { get; set; }
    }

    public class AccountResult
    {
        public ServiceStatus Status { get; set; }
        public ServiceAccount Account { get; set; }
    }

    public class ServiceAccount
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// The app's current account.
    /// </summary>
    public class AccountInfo
    {
        public static AccountInfo Current { get; } = new AccountInfo();

        /// <summary>
        /// The current account's name; Result.Account is null while there is no current account.
        /// </summary>
        public Task<ServiceResult<AccountResult>> GetAccount()
        {
            var account = App.CurrentAccount == null ? null : new ServiceAccount { Name = App.CurrentAccount.AccountName };

            return Task.FromResult(new ServiceResult<AccountResult>
            {
                Status = ServiceStatus.Success,
                Result = new AccountResult { Status = ServiceStatus.Success, Account = account }
            });
        }
    }
}
