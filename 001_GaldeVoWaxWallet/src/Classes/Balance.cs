namespace GaldeVo.WaxWallet.Classes
{
    /// <summary>
    /// A wallet's balances as asset strings ("12.5000 TLOS"): liquid, staked, unstaking and staked
    /// for voting.
    /// </summary>
    public class Balance
    {
        public string TelosMain { get; set; }
        public string TelosStaked { get; set; }
        public string TelosUnStaked { get; set; }
        public string TelosVoteStaked { get; set; }
    }
}
