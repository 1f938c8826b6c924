/*
 * Data source for the receipt and payment settlement detail report. Query sends the page filters
 * to the Web_QueryPayRecDetails stored procedure and passes the result through GetResultData.
 * GetResultData blanks the bill-level columns on every row that repeats the previous row's
 * billnumberid, so each bill's header values appear once, at the top of its group. AddSummaryItems
 * names the amount columns to total, and reportName gives the title.
 */
using Galbenia.Web.Exceptions;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using System;
using System.Linq;
using System.Data;
using System.Web;
using System.Data.Common;
using TelriDor.Web.Core;
using TelriDor.Web.Models;

namespace TelriDor.Web.ReportModules.Arap.ArApPayRecDetails
{
    ///<summary> 提供收付款结算明细Datatable  </summary>
    [Serializable]
    public class ArApPayRecDetailsDataProvider : ReportMemoryDataSource<ArApPayRecDetailsPageParam>
    {
        #region 构造函数
        public ArApPayRecDetailsDataProvider(ArApPayRecDetailsPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {

        }
        #endregion

        ///<summary> 重载datatable  </summary>
        protected override DataTable Query()
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@StartDate", this.queryParams.StartDate);
            parameters.Add("@EndDate", this.queryParams.EndDate);
            parameters.Add("@STypeId", this.queryParams.Sid.AsEmptyIfNull());
            parameters.Add("@BillCode", this.queryParams.BillCode.AsEmptyIfNull());
            parameters.Add("@BTypeId", this.queryParams.BId.AsEmptyIfNull());
            parameters.Add("@Cid", this.queryParams.Cid.AsEmptyIfNull());
            parameters.Add("@ETypeId", this.queryParams.Eid.AsEmptyIfNull());
            parameters.Add("@OperatorId", SessionManager.EID);
            parameters.Add("@Billtype", this.queryParams.BillType);

            DataTable dt = new DataTable();
            using (var db = this.DbContextFactory.Create())
            {
                dt = db.QueryDataTable("Web_QueryPayRecDetails", parameters, null, null, CommandType.StoredProcedure);
            }
            // Callers receive the post-processed table, not the raw procedure output.
            return GetResultData(dt);
        }
        /// <summary>
        /// The filters are copied field by field, so a filter added to ArApPayRecDetailsPageParam
        /// reaches Query only once it is assigned here.
        /// </summary>
        public override void SetQueryParams(ArApPayRecDetailsPageParam argument)
        {
            this.queryParams.StartDate = argument.StartDate;
            this.queryParams.EndDate = argument.EndDate;
            this.queryParams.Sid = argument.Sid;
            this.queryParams.Did = argument.Did;
            this.queryParams.Unit = argument.Unit;
            this.queryParams.BId = argument.BId;
            this.queryParams.OperatorId = argument.OperatorId;
            this.queryParams.BillCode = argument.BillCode;
            this.queryParams.Option = argument.Option;
            this.queryParams.Eid = argument.Eid;
            this.queryParams.Cid = argument.Cid;
        }
        /// <summary>
        /// 获取过滤数据(Datatable)
        /// </summary>
        public DataTable GetResultData(DataTable dt)
        {   //过滤冗余数据
            // An empty result is returned unchanged, which also keeps the read of Rows[0] below
            // from throwing.
            if (dt.Rows.Count <= 0)
            {
                return dt;
            }
            // Only adjacent rows are compared, so the blanking relies on the procedure returning
            // each bill's rows together; a bill whose rows are split by another id keeps its
            // header again at the start of each run.
            string strnew = dt.Rows[0]["billnumberid"].ToString();
            for (int i = 1; i < dt.Rows.Count; i++)
            {
                // For example, ids A, A, A, B blank rows 1 and 2, while rows 0 and 3 keep their
                // values. All eight columns must exist in the result, because DataRow's string
                // indexer throws for an unknown name. The money columns blanked here are also
                // listed in AddSummaryItems, so each bill's amount stays in one row.
                if (strnew.Equals(dt.Rows[i]["billnumberid"].ToString()))
                {
                    //日期
                    dt.Rows[i]["billdate"] = System.DBNull.Value;
                    //单编号
                    dt.Rows[i]["billcode"] = string.Empty;
                    //业务类别
                    dt.Rows[i]["stypeid"] = string.Empty;
                    //往来单位
                    dt.Rows[i]["bfullname"] = string.Empty;
                    //往来分类
                    dt.Rows[i]["btypeid"] = string.Empty;
                    //结算金额
                    dt.Rows[i]["totalinmoney"] = System.DBNull.Value;
                    //原币结算金额
                    dt.Rows[i]["nottotalinmoney"] = System.DBNull.Value;
                    //优惠金额
                    dt.Rows[i]["npreferencemoney"] = System.DBNull.Value;
                }
                // The tracker advances on every row, blanked or not, so each row is compared with
                // its immediate predecessor.
                strnew = dt.Rows[i]["billnumberid"].ToString();
            }
            return dt;
        }
        /// <summary> 重载AddSummaryItems  </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("totalinmoney");
            items.Add("npreferencemoney");
            items.Add("nottotalinmoney");
            items.Add("completetotal");
            items.Add("totalmoney");
            items.Add("notcompletetotal");
            base.AddSummaryItems(items, true, false, UserConfigSetting.IsUseDefineTextSum);
        }
        /// <summary> 重载报表名  </summary>
        public override string reportName()
        {
            return "收付款结算明细表查询";
        }


    }
}
