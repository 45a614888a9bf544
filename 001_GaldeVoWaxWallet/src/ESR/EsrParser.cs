/*
 * Sends an ESR string with an account name and permission to a remote parse API and turns the
 * reply into an AlTransaction. ParseEsr builds an EsrReq, posts it as JSON through a shared
 * RestClient, and reads the reply as dynamic JSON. It returns the reply's request object only when
 * the reply's data field reads txid. Any other reply raises an exception carrying the inputs and
 * the raw reply text.
 */
using System;
using GaldeVo.WaxWallet.ESR.Dtos;
using GaldeVo.WaxWallet.ESR.Models;
using Newtonsoft.Json;

namespace GaldeVo.WaxWallet.ESR
{
    using RestSharp;

    public class EsrParser
    {
        private static RestClient _client;

        /// <summary>
        /// Created on first access from the configured parse API base address, then reused by every
        /// later call.
        /// </summary>
        public static RestClient Client => _client ?? (_client = new RestClient(GaldeVo.WaxWallet.Helpers.Settings.EsrParseApi));

        public static AlTransaction ParseEsr(string esr, string accountName, string permission)
        {
            var body = new EsrReq {url = esr, account = accountName, permission = permission};
            var request = new RestRequest("/api/v1/graphene/parse", Method.POST);
            request.RequestFormat = DataFormat.Json;
            request.AddJsonBody(body);
            string text = Client.Execute(request).Content;
            dynamic response = JsonConvert.DeserializeObject<dynamic>(text);
            var data = response.data;
            if (data == "txid")
            {
                dynamic parsedEsr = JsonConvert.DeserializeObject<AlTransaction>(response.request.ToString());
                return parsedEsr;
            }
            throw new InvalidOperationException("Signature not found " + esr + " " + accountName + " " + permission + " " + text);
        }
    }
}
