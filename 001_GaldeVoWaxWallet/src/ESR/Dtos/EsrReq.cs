
/*
 * Request body for the ESR parse call, serialized as JSON with lowercase property names.
 */
namespace GaldeVo.WaxWallet.ESR.Dtos
{
    class EsrReq
    {
        public string url { get; set; }
        public string account { get; set; }
        public string permission { get; set; }
    }
}
