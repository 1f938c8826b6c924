/*
 * Looks up per-bill-type table names from a tenant-scoped application cache. GetBillInfo turns the
 * bill type into its integer key, fetches the cached map for the session tenant, and returns that
 * type's entry. Each table getter calls it and reads one field, so every call repeats the cache
 * lookup.
 */
using Galbenia.Web.Script;
using TelriDor.Runtime.Session;
using TelriDor.Web.Caches;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;
using System.Web;

namespace TelriDor.Web.Config
{
    public static class BillNamesSettings
    {
        private static ICacheDefineManager defineManager;

        public static string Key
        {
            get
            {
                return ClientCacheKeyItems.BillName.ToString();
            }
        }

        static BillNamesSettings()
        {
            defineManager = IocInstance.Resolve<ICacheDefineManager>(String.Empty);
        }

        public static HashObject GetBillInfo(BillType billtype)
        {
            // The enum's integer value is the key, so a bill type with value 12 is looked up under
            // "12".
            string key = ((int)billtype).ToString();
            if (key.IsNullOrWhiteSpace())
                return new HashObject();

            var result = AppCache.Get(Key, new UserContext().ToSessionTenant());

            if (result == null)
            {
                result = new CacheDataResult
                {
                    Data = new HashObject(),
                    Version = DateTime.Now
                };
            }

            // A cached value of another type gives an empty HashObject rather than an exception.
            var data = result as CacheDataResult<object>;

            if (data == null)
                return new HashObject();

            // Data must be a HashObject here; any other type throws InvalidCastException.
            var resultdata = (HashObject)data.Data;

            // An absent bill type yields an empty HashObject, so the table getters then read a
            // missing field.
            return resultdata.GetValue<HashObject>(key) ?? new HashObject();
        }

        public static string GetSerialTable(BillType billtype)
        {
            return GetBillInfo(billtype).GetValue<string>("serialdetailtable");
        }

        public static string GetDetailsTable(BillType billtype)
        {
            return GetBillInfo(billtype).GetValue<string>("detailtable");
        }

        public static string GetUserDefineIndexTable(BillType billtype)
        {
            return GetBillInfo(billtype).GetValue<string>("userdefineindextable");
        }

        public static string GetUserDefineDetailTable(BillType billtype)
        {
            return GetBillInfo(billtype).GetValue<string>("userdefinedetailtable");
        }

        public static string GetIndexTable(BillType billtype)
        {
            return GetBillInfo(billtype).GetValue<string>("indextable");
        }
    }
}
