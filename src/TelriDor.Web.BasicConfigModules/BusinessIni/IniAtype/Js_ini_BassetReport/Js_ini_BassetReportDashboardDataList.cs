/*
 * Provides the rows of an opening report from the stored procedure Web_IniBalanceSheetQuery,
 * filtered by operator, hide-zero flag, SID, end date and level. SetQueryParams copies the filter
 * values from each new request into the stored parameters. AddSummaryItems computes the footer
 * totals itself from the table already fetched, instead of naming columns for the base class to
 * sum.
 */
using System;
using System.IO;
using System.Web;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniAtype.Js_ini_BassetReport
{
    #region ReportDataList

    using System.Data;
    using TelriDor.DbConnection;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.DataProviderQuery;
    using Galbenia.Web.Script;
    using JalviTec.ORM;

    [Serializable]
    public class Js_ini_BassetReportBaseDataProvider : QueryExactlyDataProviderBase<Js_ini_BassetReportBasePageParam>
    {
        public Js_ini_BassetReportBaseDataProvider(Js_ini_BassetReportBasePageParam queryParams)
            : base(queryParams)
        {

        }

        protected override DataTable Query()
        {
           
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@OperatorId", this.queryParams.OperatorId);
            param.Add("@HideZero", this.queryParams.HideZero);
            param.Add("@SID",this.queryParams.SID.AsEmptyIfNull());
            param.Add("@EndDate", this.queryParams.EndDate.AsEmptyIfNull());
            param.Add("@Level",this.queryParams.Level);
            DataTable mRet = null;
            // The context comes from the base class's DbContextFactory, unlike the other
            // providers, which resolve a factory from IocInstance.
            using (IDbContext context = this.DbContextFactory.Create())
            {
                mRet = context.QueryDataTable("Web_IniBalanceSheetQuery", param, commandType: CommandType.StoredProcedure);
            }
            return mRet;
        }

        public override void SetQueryParams(Js_ini_BassetReportBasePageParam argument)
        {
            this.queryParams.EndDate = argument.EndDate.AsEmptyIfNull();
            this.queryParams.SID = argument.SID.AsEmptyIfNull();
            this.queryParams.Category = argument.Category;
            this.queryParams.Level = argument.Level;
            this.queryParams.HideZero = argument.HideZero;
            this.queryParams.Period = argument.Period.AsEmptyIfNull();
            this.queryParams.Year = argument.Year;
        }

        /// <summary>
        /// Two independent totals are built: total counts only rows whose parid is "00000", and
        /// total1 only rows whose parid1 is "00000". For example, rows with parid "00000" and
        /// totals 100 and 50 plus one row with another parid and total 30 give 150. A null or empty
        /// table gives 0 for both.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            #region 底部合计
            DataTable mTable = this.QueryData;
            decimal decsum=0 ;
            decimal decsum1 = 0;
            if (mTable != null&&mTable.Rows.Count>0)
            {
                for (int i = 0; i < mTable.Rows.Count; i++)
                {
                    if (mTable.Rows[i]["parid"].ToString() == "00000")
                    {
                        decsum += Convert.ToDecimal(mTable.Rows[i]["total"]);
                    }
                    if (mTable.Rows[i]["parid1"].ToString() == "00000")
                    {
                        decsum1 += Convert.ToDecimal(mTable.Rows[i]["total1"]);
                    }
                }
            }
            items.Add("total", decsum);
            items.Add("total1", decsum1);
            #endregion
        }
    }

    /// <summary>
    /// The constructor fills OperatorId from the session, so Query sends the current user even
    /// before any filters are set.
    /// </summary>
    [Serializable]
    public class Js_ini_BassetReportBasePageParam : PageBaseParams
    {
        public Js_ini_BassetReportBasePageParam()
        {
            // 设置默认值
            this.OperatorId = SessionManager.EID;
        }
        public int OperatorId { get; set; }
        public string EndDate { get; set; }
        public string SID { get; set; }
        public int Category { get; set; }
        public int Level { get; set; }
        public bool HideZero { get; set; }
        public string Period { get; set; }
        public int Year { get; set; }
    }
    #endregion
}
