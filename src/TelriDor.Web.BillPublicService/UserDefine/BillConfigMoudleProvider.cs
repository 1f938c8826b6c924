/*
 * Returns the configuration module rows (configmoduleid, detailpart) for a bill type, querying
 * Sys_Column_ConfigMoudle on a miss and serving later calls from a static cache keyed by bill
 * type.
 */
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace TelriDor.Web.BillPublicService.UserDefine
{
    /// <summary>
    /// 获取指定类型的子窗体
    /// </summary>
    public class BillConfigMoudleProvider
    {
        /// <summary>
        /// The field is private and never cleared here, so cached lists last for the process
        /// lifetime and later table changes are not seen.
        /// </summary>
        private static Hashtable cachedEnum = Hashtable.Synchronized(new Hashtable());
        public static IList<ConfigMoudleEntity> GetConfigModuleId(BillType biltype)
        {
            IList<ConfigMoudleEntity> EnumItems = new List<ConfigMoudleEntity>();
            if (!cachedEnum.ContainsKey(biltype))
            {
               IList<ConfigMoudleEntity> configids=   GetDBConfigModules(biltype);
                // Only non-empty results are cached, so a bill type with no rows is queried again
                // on every call.
                if (configids.Count>0)
                {
                    cachedEnum[biltype] = configids;
                }

                return configids;
            }
            else
            {
                EnumItems = cachedEnum[biltype] as IList<ConfigMoudleEntity>;
                return EnumItems;
            }
        }


        private static IList<ConfigMoudleEntity> GetDBConfigModules(BillType biltype)
        {
            string sql= @"SELECT   configmoduleid,detailpart  FROM dbo.Sys_Column_ConfigMoudle    WHERE BillType=@billtype ";
           // ToList builds the full list before the using block disposes the context.
           using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                return context.Query<ConfigMoudleEntity>(sql, new { billtype = biltype }).ToList();
            }
        }

    }
}
