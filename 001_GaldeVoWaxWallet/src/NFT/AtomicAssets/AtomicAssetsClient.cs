/*
 * Fetches the assets an account owns from the AtomicAssets API and returns them as a success flag
 * plus a list of AssetDto.
 */
using GaldeVo.WaxWallet.Helpers;
using System.Collections.Generic;
using System.Threading.Tasks;
using GaldeVo.WaxWallet.NFT.AtomicAssets.Dtos;
using System.Net.Http;

namespace GaldeVo.WaxWallet.NFT.AtomicAssets
{
    public class AtomicAssetsClient
    {

        public static async Task<AtomicAssetsApiResult<List< AssetDto>>> GetAssetsByOwner(string owner)
        {
            // The owner string fills the Settings.AtomicAssetsApi format placeholder to build the
            // request URL.
            return await HttpHelper.Get<AtomicAssetsApiResult<List<AssetDto>>>(string.Format(Settings.AtomicAssetsApi, owner), null);
        }
    }
}
