// Stand-in for EosSharp's IHttpHandler (the package is not served here): JSON over HTTP to the chain node.
using System.Threading.Tasks;

namespace EosSharp.Core.Interfaces
{
    public interface IHttpHandler
    {
        Task<TResponseData> PostJsonAsync<TResponseData>(string url, object data);
        Task<TResponseData> GetJsonAsync<TResponseData>(string url);
    }
}
