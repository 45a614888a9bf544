namespace GaldeVo.WaxWallet.ApiClient
{
    /// <summary>
    /// ApiResult.ResultCode values.
    /// </summary>
    public enum ApiResultCode
    {
        Success = 1
    }
}
