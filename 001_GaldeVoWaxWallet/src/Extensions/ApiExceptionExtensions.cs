using System.Collections.Generic;
using System.Linq;
using EosSharp.Core.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GaldeVo.WaxWallet.Extensions
{
    /// <summary>
    /// Reads the node's error answers for the alerts, so that an answer without an error object, without details or
    /// without a JSON body still gives its code and message.
    /// </summary>
    public static class ApiExceptionExtensions
    {
        /// <summary>The error's details; none where the answer has no error object or no details list.</summary>
        public static List<ApiErrorDetail> Details(this ApiErrorException ex)
        {
            return ex.error?.details ?? new List<ApiErrorDetail>();
        }

        /// <summary>The message of the first detail; else the error's description; else the exception's message.</summary>
        public static string FirstMessage(this ApiErrorException ex)
        {
            return ex.error?.details?.FirstOrDefault()?.message ?? ex.error?.what ?? ex.Message;
        }

        /// <summary>
        /// The error body as a JSON object; a body that is empty or not a JSON object gives one with the HTTP status
        /// as its code and the raw body as its message.
        /// </summary>
        public static dynamic ContentJson(this ApiException ex)
        {
            try
            {
                if (JsonConvert.DeserializeObject(ex.Content ?? "") is JObject content)
                    return content;
            }
            catch (JsonException)
            {
            }

            return new JObject { ["code"] = ex.StatusCode, ["message"] = ex.Content };
        }
    }
}
