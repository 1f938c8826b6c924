/*
 * Trims the sys data cache result down to the single ifvalidateaccount entry for the client,
 * keeping the original version.
 */
using Galbenia.Web.Script;
using System;
using VersionManager = TelriDor.Web.Caches.ClientCaches.UserClientCacheVersionManager;

namespace TelriDor.Web.Caches.SysDataProvider
{
    public class SysDataClientCacheFilter : IClientCacheFilter
    {
        public const string ClientKey = "SysData";

        public string ClientName()
        {
            return ClientCacheKeyItems.SysData.ToString();
        }
        public CacheDataResult Convert(CacheDataResult result)
        {
            // A missing result or missing data yields null, not an empty result.
            if (result == null)
            {
                return null;
            }
            if (result.Data == null)
            {
                return null;
            }

            var data = result.Data as IHashObject;

            IHashObject returnData = new HashObject();
            // The lookup key is lower-cased to match the lower-case keys stored in the data map.
            returnData["ifvalidateaccount"] = data["ifValidateAccount".ToLower()];
            return new CacheDataResult() { Version = result.Version, Data = returnData };
        }
    }
}
