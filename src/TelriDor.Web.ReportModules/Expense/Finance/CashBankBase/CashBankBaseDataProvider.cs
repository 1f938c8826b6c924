/*
 * Loads cash and bank rows by calling the stored procedure Gp_qrAccountAll_CashBank with the
 * values held in queryParams. SetQueryParams copies incoming filters onto queryParams, and Query
 * then reads them on its next run. OperatorId is not among the copied fields, so it keeps the
 * value it had when the params object was created. AddSummaryItems registers the columns that get
 * summary totals.
 */
using System;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Expense.Finance.CashBankBase
{
    [Serializable]
    public class CashBankBaseDataProvider : MemoryDataProviderBase<CashBankBasePageParam>
    {
        /// <summary>
        /// Holds the last result: it is reset in the constructor and replaced by each Query call.
        /// </summary>
        DataTable table = new DataTable();
        public CashBankBaseDataProvider(CashBankBasePageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
            table = new DataTable();
            // Only Type 0 sets IsFirstSkipQuery to false; any other Type, such as the 1 passed by
            // CashBankBase, keeps the base constructor's value.
            if (queryParams.Type == 0)
            {
                this.IsFirstSkipQuery = false;
            }
        }

        protected override DataTable Query()
        {
            // A fresh context is opened per Query call and disposed on return, after
            // QueryDataTable has already filled the table.
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The parameter names must match the procedure's names. An empty ParID is sent as
                // an empty string.
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@OperatorId", queryParams.OperatorId);//操作员ID
                p.Add("@startDate", queryParams.StartDate);             //起始日期
                p.Add("@endDate", queryParams.EndDate);                   //结束日期
                p.Add("@Stypeid", queryParams.Stypeid);         //仓库ID
                p.Add("@Cid", queryParams.Cid);        //币种ID
                p.Add("@ParID", queryParams.ParID);          //科目编码    
                p.Add("@Type", queryParams.Type);

                table = dbContext.QueryDataTable("Gp_qrAccountAll_CashBank", p);

                return table;

            }
        }

        private void SetSummary(DataTable dt)
        {
        }

        /// <summary>
        /// Nine column names form three groups of three, each with a for, a plain and a 1 variant:
        /// the 00-suffixed group, the bq-prefixed group and the bare totalfor/total/total1 group.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("totalfor00");
            items.Add("total00");
            items.Add("total100");
            items.Add("bqtotalfor");
            items.Add("bqtotal");
            items.Add("bqtotal1");
            items.Add("totalfor");
            items.Add("total");
            items.Add("total1");
        }

        /// <summary>
        /// 根据查询条件设置查询参数
        /// </summary>
        /// <param name="argument"></param>
        public override void SetQueryParams(CashBankBasePageParam argument)
        {
            // Six filter fields are copied; OperatorId is left as queryParams already holds it.
            queryParams.StartDate = argument.StartDate;
            queryParams.EndDate = argument.EndDate;
            queryParams.Stypeid = argument.Stypeid;
            queryParams.Cid = argument.Cid;
            queryParams.ParID = argument.ParID;
            queryParams.Type = argument.Type;
        }
    }
}
