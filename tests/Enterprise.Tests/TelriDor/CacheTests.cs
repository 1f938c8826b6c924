/*
 * Checks the cache helpers: the key a user context builds, with ids zeroed above the requested
 * level; the starts-with key used for prefix matching; a round trip of CacheDataResult through its
 * serializer; and pager data kept per session in the memory-backed provider.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.Runtime.Session;
using TelriDor.Web.Caches;
using Xunit;

namespace Enterprise.Tests.TelriDorBase
{
    public class CacheTests
    {
        [Fact]
        public void CacheKeySharesEntriesAboveItsLevel()
        {
            var user = new UserContext("erp_01", 5, 2, 9);

            // The name is lower-cased and the ids are filled only down to the level asked for, so
            // a Program-level key is the same for every user. The default suffix is obj.
            Assert.Equal("unit_0_0_0_obj", user.ToCacheKey(ServerCacheLevel.Program, "Unit"));
            Assert.Equal("unit_5_0_0_obj", user.ToCacheKey(ServerCacheLevel.Company, "Unit"));
            Assert.Equal("unit_5_2_0_obj", user.ToCacheKey(ServerCacheLevel.Tenant, "Unit"));
            Assert.Equal("unit_5_2_9_entity", user.ToCacheKey(ServerCacheLevel.User, "Unit", "entity"));
            // A null context throws ArgumentNullException instead of producing a key that would be
            // shared.
            Assert.Throws<ArgumentNullException>(() => ((IUserContext)null).ToCacheKey(ServerCacheLevel.User, "Unit"));
        }

        [Fact]
        public void StartsWithKeySkipsNegativeIds()
        {
            // The extension never touches the manager, so a null one is enough. Ids below zero,
            // like the -1 here, are left out of the key.
            Assert.Equal("unit_3", ((ICacheDefineManager)null).ToCacheStartsWithKey("Unit", 3));
            Assert.Equal("unit_3_0_obj", ((ICacheDefineManager)null).ToCacheStartsWithKey("Unit", 3, 0, -1, "obj"));
        }

        [Fact]
        public void CacheDataResultSurvivesTheRedisSerializer()
        {
            var serializer = new CacheDataResultSerializer();
            // The version must come back equal, and Data comes back as an object whose text is the
            // original string.
            var version = new DateTime(2026, 3, 4, 5, 6, 7);
            var text = serializer.Serialize(new CacheDataResult { Data = "digits", Version = version }, typeof(CacheDataResult));

            var back = Assert.IsType<CacheDataResult>(serializer.Deserialize(text));
            Assert.Equal(version, back.Version);
            Assert.Equal("digits", back.Data.ToString());
        }

        [Fact]
        public void PagerDataIsKeptAndClearedPerSession()
        {
            var provider = new GalbeniaDataCacheProvider(new global::Galbenia.Web.Caches.MemoryCacheManager(null));
            provider.Add("s1", "grid", "one");
            provider.Add("s12", "grid", "twelve");

            // Clearing s1 must not clear s12, although that id begins with s1, so entries are
            // matched on the whole session id.
            provider.Clear("s1");
            Assert.Null(provider.Get("s1", "grid"));
            Assert.Equal("twelve", provider.Get("s12", "grid"));

            provider.ClearAll();
            Assert.Null(provider.Get("s12", "grid"));
        }
    }
}
