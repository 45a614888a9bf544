// Stand-in for EosSharp's EosBase (the package is not served here): the chain node client. Reads go to
// /v1/chain/* and /v1/history/*; CreateTransaction fills the chain state from get_info, packs the actions with
// each contract's ABI (get_abi), signs with the configured SignProvider and pushes (push_transaction).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EosSharp.Core.Api.v1;
using EosSharp.Core.Contracts;
using EosSharp.Core.Helpers;
using EosSharp.Core.Interfaces;
using EosSharp.Core.Providers;

namespace EosSharp.Core
{
    public class EosBase
    {
        private readonly EosConfigurator EosConfig;
        private readonly IHttpHandler HttpHandler;

        public EosBase(EosConfigurator config, IHttpHandler httpHandler)
        {
            EosConfig = config;
            HttpHandler = httpHandler;
        }

        public Task<GetInfoResponse> GetInfo()
        {
            return HttpHandler.PostJsonAsync<GetInfoResponse>(EosConfig.HttpEndpoint + "/v1/chain/get_info", new object());
        }

        public Task<GetAccountResponse> GetAccount(string accountName)
        {
            return HttpHandler.PostJsonAsync<GetAccountResponse>(EosConfig.HttpEndpoint + "/v1/chain/get_account",
                new GetAccountRequest { account_name = accountName });
        }

        public Task<List<string>> GetCurrencyBalance(string code, string account, string symbol)
        {
            return HttpHandler.PostJsonAsync<List<string>>(EosConfig.HttpEndpoint + "/v1/chain/get_currency_balance",
                new GetCurrencyBalanceRequest { code = code, account = account, symbol = symbol });
        }

        public async Task<List<string>> GetKeyAccounts(string publicKey)
        {
            var response = await HttpHandler.PostJsonAsync<GetKeyAccountsResponse>(EosConfig.HttpEndpoint + "/v1/history/get_key_accounts",
                new GetKeyAccountsRequest { public_key = publicKey });
            return response.account_names;
        }

        public Task<GetActionsResponse> GetActions(string accountName, int pos, int offset)
        {
            return HttpHandler.PostJsonAsync<GetActionsResponse>(EosConfig.HttpEndpoint + "/v1/history/get_actions",
                new GetActionsRequest { account_name = accountName, pos = pos, offset = offset });
        }

        public Task<GetTableRowsResponse<TRowType>> GetTableRows<TRowType>(GetTableRowsRequest data)
        {
            return HttpHandler.PostJsonAsync<GetTableRowsResponse<TRowType>>(EosConfig.HttpEndpoint + "/v1/chain/get_table_rows", data);
        }

        /// <summary>
        /// Signs and pushes the transaction and returns its id. An expiration left at default becomes the head
        /// block time plus ExpireSeconds, and a reference block left at 0 the last irreversible block.
        /// </summary>
        public async Task<string> CreateTransaction(Transaction trx)
        {
            var info = await GetInfo();
            if (trx.expiration == default(DateTime) || trx.expiration == new DateTime(1970, 1, 1))
                trx.expiration = DateTime.SpecifyKind(info.head_block_time, DateTimeKind.Utc).AddSeconds(EosConfig.ExpireSeconds);
            if (trx.ref_block_num == 0 && trx.ref_block_prefix == 0)
            {
                // The prefix is bytes 8-11 of the block id, read as a little-endian number.
                trx.ref_block_num = (UInt16)(info.last_irreversible_block_num & 0xffff);
                trx.ref_block_prefix = BitConverter.ToUInt32(CryptoHelper.HexToBytes(info.last_irreversible_block_id), 8);
            }

            var abis = new Dictionary<string, Abi>();
            foreach (var account in trx.actions.Concat(trx.context_free_actions ?? new List<Api.v1.Action>()).Select(a => a.account).Distinct())
            {
                var response = await HttpHandler.PostJsonAsync<GetAbiResponse>(EosConfig.HttpEndpoint + "/v1/chain/get_abi",
                    new GetAbiRequest { account_name = account });
                abis[account] = response.abi;
            }

            var packedTrx = AbiSerializer.PackTransaction(trx, abis);
            var result = await HttpHandler.PostJsonAsync<PushTransactionResponse>(EosConfig.HttpEndpoint + "/v1/chain/push_transaction",
                new PushTransactionRequest
                {
                    signatures = EosConfig.SignProvider.Sign(EosConfig.ChainId, packedTrx).ToList(),
                    compression = 0,
                    packed_context_free_data = "",
                    packed_trx = CryptoHelper.BytesToHex(packedTrx)
                });
            return result.transaction_id;
        }
    }
}
