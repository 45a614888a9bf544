// Stand-in for the hidden string table that WalletDetailsTransactionListViewModel and
// CreateTransaction_SelectToken_ViewModel read their texts from. Its contents are hidden, so it
// decodes nothing and every id gives string.Empty.
namespace RuntimeSupport
{
    public static class HiddenStringTable
    {
        public static string Get(int id)
        {
            return string.Empty;
        }
    }
}
