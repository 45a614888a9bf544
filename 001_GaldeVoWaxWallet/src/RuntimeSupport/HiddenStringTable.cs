// Stand-in for the hidden string table that WalletDetailsTransactionListViewModel and
// CreateTransaction_SelectToken_ViewModel read their texts from. Its contents are hidden, so it
// decodes nothing and every id gives string.Empty.
namespace LsHMWPvbU7vSKjuoxV
{
    public static class dwsJUFnqRdIbCotyIM
    {
        public static string tYb0fXNID3(int id)
        {
            return string.Empty;
        }
    }
}
