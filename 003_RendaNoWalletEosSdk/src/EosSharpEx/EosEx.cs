/*
 * Adds the history and v2 state calls of EosApiEx to an EosBase client. Each public method packs
 * its arguments into a request object and forwards it to the private EosApiEx, returning that
 * task.
 */
using EosSharp;
using EosSharp.Core;
using EosSharp.Core.Api.v1;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RendaNo.Wallet.EosSdk.EosSharpEx
{
    public class EosEx : EosBase
    {
        private EosApiEx Api { get; set; }

        /// <summary>
        /// The base client and Api each get their own new HttpHandler but share the config, so both
        /// target the same endpoint.
        /// </summary>
        public EosEx(EosConfigurator config) : base(config, new HttpHandler()) { Api = new EosApiEx(config, new HttpHandler()); }

        public Task<GetActionsResponseEx> GetActionsHybirion(string accountName, int pos, int offset)
        {
            return Api.GetActionsHybirion(new GetActionsRequest { account_name = accountName, pos = pos, offset = offset });
        }

        public Task<GetActionsResponseExV2> GetActionsHybirionV2(string accountName, int limit, int skip)
        {
            return Api.GetActionsHybirionV2(new GetActionsRequestV2 { account_name = accountName, limit = limit, skip = skip });
        }

        public async Task<List<string>> GetKeyAccountsV2(string publicKey)
        {
            // Awaits the response and returns only its account_names list.
            return (await Api.GetKeyAccountsV2(new GetKeyAccountsRequest { public_key = publicKey })).account_names;
        }

        public async Task<GetCurrencyBalanceResponseV2> GetBalanceV2(string accountName)
        {
            return await Api.GetBalanceV2(accountName);
        }

        public Task<GetAccountResponseV2> GetAccountV2(string accountName)
        {
            return Api.GetAccountV2(accountName);
        }
    }
}
