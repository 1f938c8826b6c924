/*
 * Lists the audit configuration of one bill type. Query calls the stored procedure
 * Web_Sys_BillAuditConfigList with @billtype taken from the current parameters, through a database
 * context from the IoC container. The parameter class defaults BillType to INVOICE_SALE_VCHTYPE,
 * so parameters built without a bill type list that one. SetQueryParams copies only BillType onto
 * the existing parameters object and leaves its other fields as they are.
 */
using System;
using System.Transactions;
using Galbenia.Web.Script;
using System.Data;
using TelriDor.DbConnection;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using JalviTec.ORM;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using System.Data.SqlClient;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.DataProviderQuery;
using Newtonsoft.Json.Linq;

namespace TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.BillAuditConfig
{
    /// <summary>
    /// 分页数据源的实现类,要分页可以继承这个类
    /// </summary>
    [Serializable]
    public class BillAuditConfigListDataProvider : MemoryDataProviderBase<BillAuditConfigListPageParams>
    {

        public BillAuditConfigListDataProvider(BillAuditConfigListPageParams queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {

        }

        protected override DataTable Query()
        {

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {

                var sqlPars = new SqlDbParameters();
                sqlPars.Add("@billtype", this.queryParams.BillType);
                return db.QueryDataTable("Web_Sys_BillAuditConfigList", sqlPars,
                                                null, null, CommandType.StoredProcedure);
            }
        }

        #region Overrides of PagerDataSource

        /// <summary>
        /// 查询
        /// </summary>
        public override void SetQueryParams(BillAuditConfigListPageParams argument)
        {
            // Only the bill type is taken from the argument. A null argument, or null current
            // parameters, throws here.
            this.queryParams.BillType = argument.BillType;
        }

        #endregion
    }
    [Serializable]
    public class BillAuditConfigListPageParams : PageBaseParams
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; } = BillType.INVOICE_SALE_VCHTYPE;
    }
}
