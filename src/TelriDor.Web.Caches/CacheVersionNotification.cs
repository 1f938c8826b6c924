/*
 * Message for ClientCacheManager.RealTimeNotify: which cache changed, its data, and the user it
 * concerns.
 */
using TelriDor.Web.FrameWorks;
using System;

namespace TelriDor.Web.Caches
{
    [Serializable]
    public class CacheVersionNotification
    {
        public string Key { get; set; }
        public CacheDataResult Data { get; set; }
        public IUserIdentifier UserIdentifier { get; set; }

    }
}
