/*
 * Loads the header customization for one bill type and puts it in the page context. Initialize
 * runs base setup, then resolves the bill type to a config module id, which it writes both into
 * the page parameters and into the context. It then passes that id and the bill type to a stored
 * procedure and stores the returned table under BillHeaderDataSource. The id lookup must run
 * before the data query, because the query reads the id back from pageParams.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using JalviTec.ORM;


namespace TelriDor.Web.CommonModules.BillDiy
{
    public class BillHeaderDiy : ParamsPagerController<BillHeaderDiyPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            //从pageParams 获取 单据类型 带出自定义模版
            this.Context["BillType"] = this.pageParams.BillType;

            //根据单据类型 找对应的自定义列模块配置名称
            this.pageParams.ConfigModuleId = GetConfigModuleID(this.pageParams.BillType);
            // The looked-up id replaces any ConfigModuleId value that came in with the page
            // parameters.
            this.Context["ConfigModuleID"] = this.pageParams.ConfigModuleId;
            //获取单据字段自定义
            this.Context["BillHeaderDataSource"] = GetBillHearderDiyData(this.pageParams.ConfigModuleId, this.pageParams.BillType);
        }

        /// <summary>
        /// 根据模块名称和单据类型 查询是否存在表头自定义
        /// </summary>
        /// <param name="configmoduleid"></param>
        private DataTable GetBillHearderDiyData(string configmoduleid, int billtype)
        {
            // Each call opens its own database context, and the using block disposes it once the
            // table has been returned.
            using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@ConfigModuleID", configmoduleid);
                param.Add("@BillType", billtype);
                // The stored procedure gets exactly the two named parameters, and its result table
                // is returned unchanged.
                return dbcontext.QueryDataTable("GP_GetBillHeaderDiy", param, null, null, System.Data.CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// 根据单据类型 从单据列配置中找对应的配置名称作为自定义的配置名称
        /// 表类用column表示 及其他相关的属性都是column
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        private string GetConfigModuleID(int billtype)
        {
            // Only rows with DetailPart=0 are matched.
            var sql = String.Format("SELECT ConfigModuleID FROM Sys_Column_ConfigMoudle where BillType={0} AND DetailPart=0", billtype.ToString());
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Only the first matching row is used, so if several rows share a bill type, any
                // others are ignored.
                var dataRow = dbContext.ExecuteFirstRowSQL(sql);
                if (dataRow != null)
                {
                    return dataRow["ConfigModuleID"].ToString();
                }
                // When no row matches, the string "0" is returned and is then sent to the stored
                // procedure as the module id.
                return "0";
            }
        }
    }

    [Serializable()]
    public class BillHeaderDiyPageParam : PageBaseParams
    {
        public string ConfigModuleId { get; set; }
        public int BillType { get; set; }

        public long BillNumberId { get; set; }
    }
}
