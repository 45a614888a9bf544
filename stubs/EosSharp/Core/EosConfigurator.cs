// Stand-in for EosSharp's EosConfigurator (the package is not served here): the settings EosBase works with.
using EosSharp.Core.Interfaces;

namespace EosSharp.Core
{
    public class EosConfigurator
    {
        /// <summary>Base address of the chain node, e.g. http://127.0.0.1:8888 (no trailing slash).</summary>
        public string HttpEndpoint { get; set; }
        /// <summary>Chain id (hex) that transactions are signed for.</summary>
        public string ChainId { get; set; }
        /// <summary>Seconds after the head block time at which a new transaction expires.</summary>
        public int ExpireSeconds { get; set; }
        public ISignProvider SignProvider { get; set; }
    }
}
