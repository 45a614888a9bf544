/*
 * Flat snapshot of one account's name, first public key and RAM, CPU and NET usage, filled in by
 * EosClient.GetAccount and GetAccountV2.
 */
namespace RendaNo.Wallet.EosSdk
{
    public class EosAccount
    {
        public string AccountName { get; set; }
        public string PublicKey { get; set; }
        public long RamQuota { get; set; }
        public ulong RamUsage { get; set; }
        public ulong? RamBytes { get; set; }
        public long CpuMax { get; set; }
        public long CpuUsed { get; set; }
        /// <summary>
        /// Staked amounts stay as the asset text the node returns.
        /// </summary>
        public string CpuTotalStaked { get; set; }
        public string CpuSelfStaked { get; set; }
        public long NetMax { get; set; }
        public long NetUsed { get; set; }
        public string NetTotalStaked { get; set; }
        public string NetSelfStaked { get; set; }
    }
}
