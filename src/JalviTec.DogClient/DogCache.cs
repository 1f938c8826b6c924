/*
 * Keeps per-company license data in a process-wide concurrent dictionary keyed by CompanyID. The
 * public Get overloads load a missing entry once, either from the company's sysadmin record or
 * from NotRegisterInitData when no record exists. An entry stays until Remove, Clear or
 * AddOrUpdate changes it. The internal overload instead fills a miss from a factory supplied by
 * the caller. GetLimit and LicenseType read through these lookups and add fallbacks.
 */
using System;
using System.Collections.Concurrent;
using JalviTec.DogClient.Dtos;
using JalviTec.DogClient.Entitys;
using JalviTec.DogClient.Repositorys;
using JalviTec.DogClient.Utils;
using TelriDor.DbConnection;

namespace JalviTec.DogClient
{

    //选择从数据库获取。不提供主动更新方法

    public static class DogCache
    {
        private static readonly ConcurrentDictionary<long, DogInfoWithProduct> dogInfo = new ConcurrentDictionary<long, DogInfoWithProduct>();

        /// <summary>
        /// 旗舰版狗
        /// </summary>
        /// <param name="dogModel"></param>
        /// <returns></returns>
       
        public static DogLimit GetLimit(GetDogModel dogModel)
        {
            var entity = Get(dogModel);
            DogLimit limit = entity?.Limit;
            // When there is no entry or no limit, a default is built. IsAdminAsUser is 0 when
            // IsSaas equals 999 and 1 otherwise, and the other two flags are 0.
            if (limit == null)
            {
                limit = new DogLimit
                {
                    IsAdminAsUser = dogModel.IsSaas == 999 ? 0 : 1,
                    IsSepAccount = 0,
                    IsUserAddRange = 0,
                };
            }
            return limit;
        }

        private static string getConnectionString()
        {
            // Only the overload without a connection string uses this; it takes the connection
            // from ConnectionUtils' cached configuration.
            var config = ConnectionUtils.GetConfigCacheEntity();
            return config.ToConnectionString();
        }

        /// <summary>
        /// 读取不到时将拉取数据,不建议使用此方法
        /// </summary>
        /// <param name="companyID"></param>
        /// <param name="SaasType"></param>
        /// <returns></returns>
        public static DogInfoWithProduct? Get(long companyID, int SaasType = 0)
        {
            var dogModel = new GetDogModel { CompanyID = companyID, IsSaas = SaasType, MasterConnectionString = getConnectionString() };
            return Get(dogModel);
        }

        public static DogInfoWithProduct? Get(long companyID, string masterConnectionString, int SaasType = 0)
        {
            var dogModel = new GetDogModel { CompanyID = companyID, IsSaas = SaasType, MasterConnectionString = masterConnectionString };
            return Get(dogModel);
        }

        public static DogInfoWithProduct? Get(GetDogModel dogModel)
        {
            // The key is only CompanyID, so the connection string and IsSaas of the first loading
            // call decide the entry, and later callers with other values get that same entry.
            // GetOrAdd can run the factory more than once under contention, but only one result is
            // kept.
            return dogInfo.GetOrAdd(dogModel.CompanyID, k =>
            {
                FMD_RENSATRASysadminEntity entity = null;
                using (var db = SqlSugerDatabase.Db(dogModel.MasterConnectionString))
                {
                    var repository = new FMD_RensatraSysAdminRepository(db);
                    entity = repository.QueryWithCompanyID(dogModel.CompanyID);
                }
                if (entity == null)
                {
                    return dogModel.NotRegisterInitData();
                }
                return entity.ToDogInfo();
            });
        }

        /// <summary>
        /// 与Dogservice 中读取缓存时用来判断是否(Dogmodel中SaasType)要被注册。
        /// </summary>
        /// <param name="companyID"></param>
        /// <param name="fun"></param>
        /// <returns></returns>
        internal static DogInfoWithProduct? Get(long companyID, Func<DogInfoWithProduct?>? fun = null)
        {
            if (dogInfo.TryGetValue(companyID, out var info))
            {
                return info;
            }
            // On a miss the factory's result is stored. A null result is returned without being
            // cached, so the next call runs the factory again.
            return AddOrUpdate(companyID, fun?.Invoke());
        }
        public static DogInfoWithProduct? AddOrUpdate(long id, DogInfoWithProduct? product)
        {
            if (product == null)
            {
                return null;
            }
            // An existing entry is replaced outright by the new product.
            return dogInfo.AddOrUpdate(id, product, (k, v) => product);
        }

        public static bool Remove(long companyID)
        {
            return dogInfo.TryRemove(companyID, out _);
        }
        public static void Clear()
        {
            // DogConfig is emptied together with the dictionary.
            DogConfig.Clear();
            dogInfo.Clear();
        }

        public static int LicenseType(long companyID, Func<DogInfoWithProduct?> fun)
        {
            var entity = Get(companyID, fun);
            // If there is no cached entry and no factory result, the type falls back to 1.
            if (entity == null)
            {
                return 1; //单机版
            }
            return entity.LicenseType;
        }
    }
}
