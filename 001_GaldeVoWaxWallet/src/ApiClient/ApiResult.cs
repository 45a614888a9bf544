/*
 * A response envelope with a result code and message; ApiResult<T> adds a typed Data payload.
 */
namespace GaldeVo.WaxWallet.ApiClient
{
    public class ApiResult
    {
        public int ResultCode { get; set; }
        public string ResultMessage { get; set; }
    }

    public class ApiResult<T> : ApiResult
    {
        public T Data { get; set; }
    }
}
