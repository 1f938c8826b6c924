/*
 * Serves the bill-type selector page, which lists either opening-balance bill types or normal bill
 * types. Initialize sets title, caption and paging options in the page context and fills the data
 * source by calling Query once. Query, also exposed to the client, picks the branch from
 * IsIniBillType. The opening branch builds an id list from configuration switches and runs inline
 * SQL against Sys_BillName, while the normal branch calls a stored procedure for one fixed page.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script.UI;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Ajax;


namespace TelriDor.Web.CommonModules.ReportSelectors.ReportBillTypeSelector
{
    public class ReportBillTypeSelector : ParamsPagerController<ReportBillTypeSelectorPageParam>
    {
        #region 初始化

        public override void Initialize()
        {
            base.Initialize();

            Context["PagerNumericButtonCount"] = 10;
            Context["ShowHeaderCheckBox"] = pageParams.IfMult;
            // Type 1 switches title and caption to report-type wording; every other value,
            // including the default 0, uses bill-type wording.
            Context["title"] = pageParams.Type == 1 ? "报表类型选择" : "单据类型选择";
            Context["cap"] = pageParams.Type == 1 ? "报表类型：" : "单据类型：";
            // The data source here is a finished table rather than a provider, so it is computed
            // once during Initialize.
            Context["dataSource"] = Query(pageParams);
        }
        #endregion

        #region 获取数据datasource

        [WebMethod()]
        public DataTable Query(ReportBillTypeSelectorPageParam pageParams)
        {
            DataTable dt = new DataTable();
            // The method parameter shadows the pageParams field, so client calls work from the
            // values they send, and both helpers receive that parameter.
            if (pageParams.IsIniBillType)
            {
                dt = QueryIniBilltypes(pageParams);
            }
            else
            {
                dt = QueryNormalBilltypes(pageParams);
                return dt;
            }
            return dt;

        }
        private DataTable QueryIniBilltypes(ReportBillTypeSelectorPageParam pageParams)
        {
            // Base list of bill type ids; each switch below appends a comma-led group so the
            // string stays a valid IN list. For example, with only UseVipManage on, it ends in
            // ...,4,66,181,312.
            string includeBillTypes = "11,45,160,141,34,6,161,145,167,168,170,172,116,115,128,129,189,190,148,149,151,150,36,93,84,85,4,66";
            if (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999")
                includeBillTypes += ",130,131";
            if (UserConfigSetting.UseVipManage == true)
                includeBillTypes += ",181,312";
            if (UserConfigSetting.Assets == 1)//如果不启用固定资产，不能录入期初采购卡片（201）
                includeBillTypes = includeBillTypes + ",212,213";
            if (UserConfigSetting.IsInvoice == true)
                includeBillTypes += ",400,401,402,403,404,405,406";// ，期初开票，期初负数开票，期初收票，期初负数收票，期初已开票未收款，期初已开票收款单，期初已开票收款金额

            #region 期初账套特殊处理
            // With IsSpecial set and a non-empty InCludeBillType, the caller's list replaces the
            // built list entirely, discarding any ids the configuration checks added.
            if (pageParams.IsSpecial&& !string.IsNullOrEmpty(pageParams.InCludeBillType))
            {
                includeBillTypes = ToBillTypeList(pageParams.InCludeBillType);
            }
            #endregion

            // Ids are spliced into the SQL text, so includeBillTypes must hold only
            // comma-separated integers. Names gain an opening prefix, except 130 and 131, which
            // keep their plain name, and 11, 45, 160, 34, 6 and 161, which get the longer
            // unsettled-opening prefix.
            string sql = string.Format(@"
                SELECT BillType ,billname
               FROM   (SELECT      CASE WHEN BillType IN (11,45,160,34,6,161) THEN  '期初未结算' + BillName
                                         WHEN BillType IN (130,131) THEN  BillName
                ELSE '期初'+BillName END  AS billname ,BillType FROM dbo.Sys_BillName) t
                                                            where billtype in ({0})", includeBillTypes);

            SqlDbParameters param = null;
            if (!string.IsNullOrEmpty(pageParams.Filter))
            {
                string f = pageParams.Filter.Substring(2, pageParams.Filter.Length - 2);
                param = new SqlDbParameters();
                // The trimmed value f is matched here. A Filter
                // shorter than two characters still throws on the Substring above.
                param.Add("@Filter", "%" + f + "%");
                // The like clause filters the outer query on the prefixed billname alias, so a
                // Filter can also match the prefix text.
                sql += " And   billname like @Filter";
            }

            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return db.QueryDataTable(sql, param, null, null,CommandType.Text);
            }
        }

        /// <summary>
        /// Rebuilds a caller list as integers only: " 11, 45,," becomes "11,45". An entry that is
        /// not a whole number makes int.Parse throw FormatException, so no other text reaches the
        /// SQL string.
        /// </summary>
        private static string ToBillTypeList(string value)
        {
            return string.Join(",", value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => int.Parse(s.Trim())));
        }

        private DataTable QueryNormalBilltypes(ReportBillTypeSelectorPageParam pageParams)
        {
            SqlDbParameters param = new SqlDbParameters();
            // Math.Ceiling(1 / 5M) is 1, so this always asks for the first page of 500 rows; the
            // RowCount output is registered but not read in this method.
            param.Add("@RowCount", 0, DbType.Int32, ParameterDirection.Output);
            param.Add("@PageSize", 500);
            param.Add("@PageNo", Math.Ceiling(1 / 5M));
            param.Add("@InCludeBillType", pageParams.InCludeBillType.AsEmptyIfNull());
            param.Add("@Filter", pageParams.Filter.AsEmptyIfNull());
            // OperatorId comes from the session and ReportBilType from the page parameter (default
            // 3); the data provider's version of this call sends neither.
            param.Add("@OperatorId", SessionManager.EID);
            param.Add("@ReportBilType", pageParams.ReportBillType);
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return db.QueryDataTable("Web_QueryNormalBillType", param, null, null);
            }
        }
        #endregion
    }
}
