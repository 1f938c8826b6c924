/*
 * Serves the print record report. The page binds a data source that stays empty until it is
 * queried, and it exposes a lookup for a bill type's display name and open URL. The data source
 * returns an empty table until SetQueryParams receives a non-empty parameter set. After that it
 * runs Web_PrintRecord with filters read from those parameters.
 */
using TelriDor.Web.CommonModules.Selectors;
using System;
using System.Data;
using System.Linq;
using JalviTec.ORM;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.Core;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BasicConfigModules.SysManage
{
    public class PrintRecord : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["PrintRecordDataSource"] = new PrintRecordDataSource(-1);
        }

        /// <summary>
        /// 获取业务单据对应的中文名称和打开单据的URL
        /// </summary>
        [WebMethod]

        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }

    /// <summary>
    /// 打印记录表
    /// </summary>
    [Serializable]
    public class PrintRecordDataSource : DbPagerDataSource
    {
        /// <summary>
        /// -1 means no query has been requested yet, and DoQuery then returns an empty table;
        /// SetQueryParams sets it to 0.
        /// </summary>
        private int flag;

        public override void SetQueryParams(IHashObject queryParams)
        {
            this.InvalidateCache();
            // The cache is cleared even for an empty parameter set, but an empty set leaves flag
            // and the previous parameters unchanged.
            if (queryParams.Count <= 0)
            {
                return;
            }
            this.queryParams = queryParams;
            this.flag = 0;
        }
        public PrintRecordDataSource(int flag)
        {
            this.flag = -1;
        }
        protected override System.Data.DataTable DoQuery()
        {
            if (this.flag == -1)
            {
                return new DataTable();
            }
            using (DbHelper dbHelper = base.CreateDbHelper(ConnectionUtils.GetSessionConnectionString, true))
            {
                // Only the string "true" for summary sends 1; a missing or different value sends
                // 0. Missing numeric filters default to -1, text filters to an empty string, and
                // printtype to 0.
                dbHelper.AddParameter("@SUMMARY", this.queryParams.GetValue<string>("summary", "") == "true" ? 1 : 0);//是否汇总
                dbHelper.AddParameter("@billnumberid", this.queryParams.GetValue<int>("billnumberid", -1));
                dbHelper.AddParameter("@billtype", this.queryParams.GetValue<int>("billtype", -1));
                dbHelper.AddParameter("@BillState", this.queryParams.GetValue<int>("billstate", -1));
                dbHelper.AddParameter("@BillCode", this.queryParams.GetValue<string>("billcode", ""));
                dbHelper.AddParameter("@PrintEtype", this.queryParams.GetValue<string>("printetype", ""));
                dbHelper.AddParameter("@IPAddress", this.queryParams.GetValue<string>("ipaddress", ""));
                dbHelper.AddParameter("@BillTypeName", this.queryParams.GetValue<string>("billtypename", ""));
                dbHelper.AddParameter("@PrintType", this.queryParams.GetValue<int>("printtype", 0));
                var dataTable = dbHelper.ExecuteProcedure("Web_PrintRecord");
                return dataTable;
            }
        }
    }
}
