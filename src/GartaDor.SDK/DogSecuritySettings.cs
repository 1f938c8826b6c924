/*
 * Per-company licence cache. DogInfoCache serves from a static concurrent dictionary, or else Load
 * reads the company's record from the master database through LoadModel, checks its sign, decrypts
 * it and maps it to DogInfoWithProduct. Only successful loads are cached. The providers call Clear
 * after writing a record, so the next read reloads. A missing or unreadable record yields a new
 * empty DogInfoWithProduct on every call without being cached, so each call retries the database.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Galbenia.Web.Script;
using GartaDor.SDK.Domain;
using GartaDor.SDK.Entitys;
using GartaDor.SDK.Util;

namespace GartaDor.SDK
{
    /// <summary>
    /// 各公司的授权信息（缓存）：取自主数据库的本地授权记录，验签并解密后得出
    /// </summary>
    public static class DogSecuritySettings
    {
        /// <summary>
        /// Keyed by company ID. Entries have no expiry and stay until Clear removes them.
        /// </summary>
        private static readonly ConcurrentDictionary<long, DogInfoWithProduct> cache = new ConcurrentDictionary<long, DogInfoWithProduct>();

        /// <summary>
        /// 公司0（单公司部署）的授权信息
        /// </summary>
        public static DogInfoWithProduct DogInfo
        {
            get { return DogInfoCache(0L); }
        }

        /// <summary>
        /// Only a record whose content checks against the server's sign is cached; with no record, or one
        /// that can't be read or checked, the answer grants nothing (no users, no account sets, trial) and is
        /// read again next time.
        /// </summary>
        public static DogInfoWithProduct DogInfoCache(long companyID)
        {
            DogInfoWithProduct info;
            // Two threads missing at once may both load, and the later store wins.
            if (cache.TryGetValue(companyID, out info))
            {
                return info;
            }
            info = Load(companyID);
            if (info != null)
            {
                cache[companyID] = info;
                return info;
            }
            return new DogInfoWithProduct();
        }

        public static void Clear(long companyID)
        {
            cache.TryRemove(companyID, out _);
        }

        private static DogInfoWithProduct Load(long companyID)
        {
            DogInfoModel model = LoadModel(companyID);
            if (model == null)
            {
                return null;
            }
            // Loaded licences are never marked as trial. A null module list maps to an empty list,
            // so Modules is never null here.
            return new DogInfoWithProduct
            {
                DogNumber = model.DogNumber,
                UserCount = model.AllowUserCount,
                AccountNumber = model.AccountNumber,
                EndDate = model.EndDate,
                ServerExpiringTime = model.ServerExpiringTime,
                RegFlag = model.RegFlag,
                IsTryOut = false,
                IsUse = model.IsUser,
                CompanyName = model.CompanyName,
                Area = model.Area,
                LicenseType = model.LicenseType,
                Modules = (model.DogModules ?? new System.Collections.Generic.List<DogModules.DogModulesDto>()).Select(pre => new DogInfo_ModulesWithProduct
                {
                    GoodsType = pre.GoodsType,
                    ModuleType = pre.ModuleType,
                    EndDate = pre.EndDate,
                    UserCount = pre.UserCount,
                    IsTryOut = false,
                    BuyAll = pre.BuyAll,
                    IsStop = pre.IsStop
                }).ToList()
            };
        }

        /// <summary>
        /// The stored record's content, when its sign checks; null otherwise, or when the database can't be read.
        /// </summary>
        internal static DogInfoModel LoadModel(long companyID)
        {
            // Any exception from the database read, sign check or conversion is logged at debug
            // level and turned into null, so callers see no licence rather than an error.
            try
            {
                IHashObject hash;
                // The connection is disposed before the sign check runs.
                using (DbHelper db = ConnectionHelper.CreateMaster(false))
                {
                    hash = FMD_RENSATRASysadminOper.GetLocalDogInfo(db, companyID);
                }
                if (hash == null)
                {
                    return null;
                }
                string sContent;
                string redisStr;
                // An empty result means the stored content failed the sign check or could not be
                // decrypted.
                Signature.Content_CheckSignAndReturn(FMD_RENSATRASysadmin_Helper.ConvertToRENSATRASysadmin(hash), out sContent, out redisStr);
                if (string.IsNullOrWhiteSpace(sContent))
                {
                    return null;
                }
                return FMD_RENSATRASysadmin_Helper.ConvertToDogInfoModel(sContent);
            }
            catch (Exception ex)
            {
                LogUtils.Debug("读取本地授权信息失败", ex);
                return null;
            }
        }
    }
}
