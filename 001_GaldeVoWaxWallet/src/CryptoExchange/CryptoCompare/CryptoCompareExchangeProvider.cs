/*
 * Converts an amount between two currencies by requesting a price from a web API and multiplying
 * by it. Convert fills Base_Url as a format string with the from symbol, the to symbol and the API
 * key. It then downloads the JSON response and deserializes it into ConvertResult through the
 * nested DataContractJsonSerializer helper. The first price present among USD, WAX and EOS is
 * taken as the rate.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace GaldeVo.WaxWallet.CryptoExchange.CryptoCompare
{
    /// <summary>
    /// Holds the price fields of the response; each is nullable, so a key absent from the JSON
    /// stays null rather than becoming zero.
    /// </summary>
    [DataContract]
    public class ConvertResult
    {
        [DataMember]
        public double? USD { get; set; }
        [DataMember]
        public double? WAX { get; set; }
        [DataMember]
        public double? EOS { get; set; }
    }

    public class CryptoCompareExchangeProvider : ICryptoExchangeProvider
    {
        public string Base_Url { get; set; }
        public string Api_Key { get; set; }

        public CryptoCompareExchangeProvider( string baseUrl,string apiKey)
        {
            Base_Url= baseUrl;
            Api_Key= apiKey;
        }

        public double Convert(string from, string to, double amount)
        {

            // Base_Url must contain the placeholders {0}, {1} and {2}, which are filled in that
            // order with from, to and the API key.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(string.Format(Base_Url, from, to, Api_Key));
            try
            {
                using (Stream responseStream = request.GetResponse().GetResponseStream())
                {
                    ConvertResult convertResult = JsonDeserializer<ConvertResult>.Deserialize(new StreamReader(responseStream, Encoding.UTF8).ReadToEnd());
                    double price = 0;

                    // The order is USD, then WAX, then EOS; if all three are null, reading
                    // EOS.Value throws InvalidOperationException.
                    if (convertResult.USD.HasValue)
                        price = convertResult.USD.Value;
                    else if (convertResult.WAX.HasValue)
                         price = convertResult.WAX.Value;
                    else
                        price = convertResult.EOS.Value;

                    // For example, a price of 0.05 and an amount of 200 returns 10.
                    return price*amount;
                }
            }
            catch (WebException webEx)
            {
                if (webEx.Response != null)
                {
                    using (Stream errResponse = webEx.Response.GetResponseStream())
                    {
                        String responseString = new StreamReader(errResponse, Encoding.GetEncoding("utf-8")).ReadToEnd();
                    }
                }
                // The original WebException is rethrown with its stack trace, so callers still see
                // the request failure.
                throw;
            }
        }

        private static class JsonDeserializer<T> where T : class
        {
            public static T Deserialize(string json)
            {
                using (MemoryStream stream = new MemoryStream(Encoding.Default.GetBytes(json)))
                {
                    return new DataContractJsonSerializer(typeof(T)).ReadObject(stream) as T;
                }
            }
        }
    }
}
