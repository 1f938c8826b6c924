/*
 * Backs the production gross-profit estimate report with three in-memory data sources that share
 * one filter object. The list provider sends every filter to a stored procedure, with null or
 * empty strings turned into "", and builds totals where profit and cost are masked unless the user
 * has the price rights. The material and procedure providers take only the bill-number and ID
 * lists, which makes them detail views for rows chosen from the list. Every query passes the
 * session EID as @intOPID and disposes its database context once the DataTable is returned.
 */
using System;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using System.Data;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.SelfMadeGrossProfitList
{
    [Serializable]
    public class SelfMadeGrossProfitListDataProvider : ReportMemoryDataSource<SelfMadeGrossProfitListPara>
    {

        public SelfMadeGrossProfitListDataProvider(SelfMadeGrossProfitListPara queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams) { }

        public override string reportName()
        {
            var name = "生产毛利预估查询";
            return name;
        }
        
        public override void SetQueryParams(SelfMadeGrossProfitListPara queryParams)
        {
            this.queryParams = queryParams;
        }

        /// <summary>
        /// Totals are built in order: profit, cost, qty, then the base items. Example: EID 5 with
        /// cost right true and sale right false gives profit "****" but cost shown; with EID 2 both
        /// are shown whatever the rights.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Profit depends on both cost and sale prices, so it is masked when either right is
            // missing.
            if (SessionManager.EID != 2 && (LimitSetting.LIMIT_CHECKCOSTPRICE == false || LimitSetting.LIMIT_CHECKSALEPRICE == false))
            {
                items.Add(SummaryItem.Create("profit", "****"));
            }
            else
            {
                items.Add(SummaryItem.Create("profit"));
            }
            if (SessionManager.EID != 2 && LimitSetting.LIMIT_CHECKCOSTPRICE == false)
            {
                items.Add(SummaryItem.Create("costtotal", "****"));
            }
            else
            {
                items.Add(SummaryItem.Create("costtotal"));
            }
            items.Add(SummaryItem.Create("qty"));
            // ProductShowType 1 passes false as the second flag to the base overload; every other
            // value passes true. The parameterless base call follows in either case.
            if (queryParams.ProductShowType == 1)
            {
                base.AddSummaryItems(items, true, false, UserConfigSetting.IsUseDefineTextSum);
            }
            else
            {
                base.AddSummaryItems(items, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
            base.AddSummaryItems(items);
        }
        protected override DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            // Null or empty strings are sent as "", so the procedure always gets a string;
            // AuditState is passed as it stands and may be null, while ProductShowType and CID are
            // ints and default to 0.
            parameters.Add("@datBeginDate", queryParams.StartDate.IsNullOrEmpty() ? "" : queryParams.StartDate);
            parameters.Add("@datEndDate", queryParams.EndDate.IsNullOrEmpty() ? "" : queryParams.EndDate);
            parameters.Add("@datLastEstimateStartDate", queryParams.LastEstimateStartDate.IsNullOrEmpty() ? "" : queryParams.LastEstimateStartDate);
            parameters.Add("@datLastEstimateEndDate", queryParams.LastEstimateEndDate.IsNullOrEmpty() ? "" : queryParams.LastEstimateEndDate);
            parameters.Add("@SIDs", queryParams.SIDs.IsNullOrEmpty() ? "" : queryParams.SIDs);
            parameters.Add("@BIDs", queryParams.BIDs.IsNullOrEmpty() ? "" : queryParams.BIDs);
            parameters.Add("@DealBIDs", queryParams.DealBIDs.IsNullOrEmpty() ? "" : queryParams.DealBIDs);
            parameters.Add("@DIDs", queryParams.DIDs.IsNullOrEmpty() ? "" : queryParams.DIDs);
            parameters.Add("@EIDs", queryParams.EIDs.IsNullOrEmpty() ? "" : queryParams.EIDs);
            parameters.Add("@PIDs", queryParams.PIDs.IsNullOrEmpty() ? "" : queryParams.PIDs);
            parameters.Add("@AuditState", queryParams.AuditState);
            parameters.Add("@KIDs", queryParams.KIDs.IsNullOrEmpty() ? "" : queryParams.KIDs);
            parameters.Add("@ProductShowType", queryParams.ProductShowType);
            parameters.Add("@Makers", queryParams.Makers.IsNullOrEmpty() ? "" : queryParams.Makers);
            parameters.Add("@CID", queryParams.CID);
            parameters.Add("@Comment", queryParams.Comment.IsNullOrEmpty() ? "" : queryParams.Comment);
            parameters.Add("@Explain", queryParams.Explain.IsNullOrEmpty() ? "" : queryParams.Explain);
            parameters.Add("@Remarks", queryParams.Remarks.IsNullOrEmpty() ? "" : queryParams.Remarks);
            parameters.Add("@BillCode", queryParams.BillCode.IsNullOrEmpty() ? "" : queryParams.BillCode);
            parameters.Add("@DiyConditon", queryParams.DiyConditon.IsNullOrEmpty() ? "" : queryParams.DiyConditon);
            // The operator comes from the session EID, not from the OperatorID property.
            parameters.Add("@intOPID", SessionManager.EID);
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return db.QueryDataTable("WEB_SelfMadGrossProfit_List", parameters, commandType: System.Data.CommandType.StoredProcedure);
            }
        }

    }


    /// <summary>
    /// Serializable filters shared by all three providers; BillNumberIDList and IDList are read
    /// only by the material and procedure providers, and IsSkipFirstSearch starts as true.
    /// </summary>
    [Serializable]
    public class SelfMadeGrossProfitListPara : DiyConditionPageBasePamras
    {
        public int OperatorID { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }

        public string LastEstimateStartDate { get; set; }
        public string LastEstimateEndDate { get; set; }
        public string SIDs { get; set; }
        public int ProductShowType { get; set; }
        public int DetailShowType { get; set; }
        public string BillNumberIDList { get; set; }
        public string IDList { get; set; }
        public string EIDs { get; set; }
        public string DIDs { get; set; }
        public string BIDs { get; set; }
        public string DealBIDs { get; set; }
        public string PIDs { get; set; }
        public string KIDs { get; set; }
        public string Makers { get; set; }
        public int CID { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }
        public string Remarks { get; set; }
        public string AuditState { get; set; }
        public bool IsSkipFirstSearch { get; set; } = true;
        public string BillCode { get; set; }
    }


    [Serializable]
    public class SelfMadeGrossProfitMaterialDataProvider : ReportMemoryDataSource<SelfMadeGrossProfitListPara>
    {

        public SelfMadeGrossProfitMaterialDataProvider(SelfMadeGrossProfitListPara queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams) { }

        public override string reportName()
        {
            var name = "生产毛利预估查询";
            return name;
        }

        public override void SetQueryParams(SelfMadeGrossProfitListPara queryParams)
        {
            this.queryParams = queryParams;
        }

        /// <summary>
        /// Cost is masked without the cost-price right unless the session EID is 2; qty and useqty
        /// are always shown, then the base items are added by both overloads.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            if (SessionManager.EID != 2 && LimitSetting.LIMIT_CHECKCOSTPRICE == false)
            {
                items.Add(SummaryItem.Create("costtotal", "****"));
            }
            else
            {
                items.Add(SummaryItem.Create("costtotal"));
            }
            items.Add(SummaryItem.Create("qty"));
            items.Add(SummaryItem.Create("useqty"));
            base.AddSummaryItems(items);
            base.AddSummaryItems(items, false, true, UserConfigSetting.IsUseDefineTextSum);
        }
        /// <summary>
        /// Only the two list strings and the session EID are sent, and the lists go through
        /// unchanged, so null stays null here.
        /// </summary>
        protected override DataTable Query()
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@BillNumberIDList", queryParams.BillNumberIDList);
            parameters.Add("@IDList", queryParams.IDList);
            parameters.Add("@intOPID", SessionManager.EID);
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return db.QueryDataTable("WEB_SelfMadGrossProfit_Material", parameters, commandType: System.Data.CommandType.StoredProcedure);
            }
        }
        /// <summary>
        /// Returns the fixed value 2 for the base class's GetType member; the procedure provider
        /// does the same, while the list provider keeps the base value.
        /// </summary>
        public override int GetType()
        {
            return 2;
        }
    }

    [Serializable]
    public class SelfMadeGrossProfitProcedureDataProvider : ReportMemoryDataSource<SelfMadeGrossProfitListPara>
    {

        public SelfMadeGrossProfitProcedureDataProvider(SelfMadeGrossProfitListPara queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams) { }

        public override string reportName()
        {
            var name = "生产毛利预估查询";
            return name;
        }
       
        public override void SetQueryParams(SelfMadeGrossProfitListPara queryParams)
        {
            this.queryParams = queryParams;
        }
       
        /// <summary>
        /// Cost here is masked by the procedure-salary right, not the cost-price right, again
        /// unless the session EID is 2; hour is summed with qty.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            if (SessionManager.EID != 2 && LimitSetting.LIMIT_CHECKPROCEDURESALARY == false)
            {
                items.Add(SummaryItem.Create("costtotal", "****"));
            }
            else
            {
                items.Add(SummaryItem.Create("costtotal"));
            }
            items.Add(SummaryItem.Create("qty"));
            items.Add(SummaryItem.Create("hour"));
            base.AddSummaryItems(items);
            base.AddSummaryItems(items, false, true, UserConfigSetting.IsUseDefineTextSum);
        }
        /// <summary>
        /// Same inputs as the material query, sent to the procedure-level stored procedure instead.
        /// </summary>
        protected override DataTable Query()
        {
            var parameters = new SqlDbParameters();
            parameters.Add("@BillNumberIDList", queryParams.BillNumberIDList);
            parameters.Add("@IDList", queryParams.IDList);
            parameters.Add("@intOPID", SessionManager.EID);
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return db.QueryDataTable("WEB_SelfMadGrossProfit_Procedure", parameters, commandType: System.Data.CommandType.StoredProcedure);
            }
        }
        public override int GetType()
        {
            return 2;
        }
    }
}
