/*
 * Builds the detail page for one BID at one branch (SID), from one stored procedure. Initialize
 * gives SID a default and stores a data provider in Context under "date". The provider's Query
 * sends the operator, type, SID and BID to Web_QueryArApBaseDetail and returns the rows as a
 * DataTable. The page parameters carry these values from the controller to the provider.
 */
using System;
using System.Runtime;
using System.Linq;
using System.Web;
using System.IO;
using System.Data;
using Galbenia.Web;
using Galbenia.Web.Configuration;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;

using TelriDor.Web.Core;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BasicConfigModules.BusinessIni.IniArAp;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniArAp
{
    public class ArApBaseDetail : ReportBaseController<ArApBaseDetailPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            var bid = this.pageParams.BID;
            // If no SID is passed, the user's own branch is used. This local is written back to
            // the page parameters.
            var sid = this.pageParams.SID == null ? UserInfoSetting.SID.ToString() : this.pageParams.SID;
            // The defaulted SID is written back before the provider is built from these same
            // parameters, so the provider never sees a null SID from this page.
            this.pageParams.SID = sid;
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            Context["date"] = new ArApBaseDetailDataProvider(pageParams);
            // type must not be null here. Only the exact string "1" selects the receivable titles;
            // any other value, including "2", gets the payable titles.
            if (this.pageParams.type.ToString().Equals("1"))
            {
                Context["mtitle"] = "应收明细";
                Context["mCname"] = " 应收 / 预收金额";
            }
            else
            {
                Context["mtitle"] = "应付明细";
                Context["mCname"] = " 应付 / 预付金额";
            }
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo();
        }

        /// <summary>
        /// Runs the same stored procedure as the provider's Query, but returns the rows as a
        /// hash-object list instead of a DataTable.
        /// </summary>
        private IHashObjectList GetArApBaseDetails(int type, int BID, int SID)
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
               
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@OperatorId", SessionManager.EID);
                param.Add("@TYPE", type);
                param.Add("@SID", SID);
                param.Add("@BID", BID);
                return context.Select("Web_QueryArApBaseDetail", param, commandType: CommandType.StoredProcedure);
            }
        }
    }
}

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniArAp
{
    #region ReportDataList

    using System.Data;
    using TelriDor.DbConnection;
    using TelriDor.Web.Config;
    using TelriDor.Web.Core.DataProviderQuery;
    using Galbenia.Web.Script;
    using JalviTec.ORM;

    /// <summary>
    /// Feeds the detail page's grid, with summary totals for two columns.
    /// </summary>
    [Serializable]
    public class ArApBaseDetailDataProvider : MemoryDataProviderBase<ArApBaseDetailPageParam>
    {

        public ArApBaseDetailDataProvider(ArApBaseDetailPageParam queryParams)
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        /// <summary>
        /// The operator comes from the session when the query runs, not from
        /// queryParams.OperatorId; type, SID and BID are passed as the strings the page parameters
        /// hold.
        /// </summary>
        protected override DataTable Query()
        {
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@OperatorId", SessionManager.EID);
            param.Add("@TYPE", queryParams.type);
            param.Add("@SID", queryParams.SID);
            param.Add("@BID", queryParams.BID);
           
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                return context.QueryDataTable("Web_QueryArApBaseDetail", param, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Only type and SID are replaced on a new query; BID keeps the value it had when the
        /// provider was built, and SID passes through AsEmptyIfNull.
        /// </summary>
        public override void SetQueryParams(ArApBaseDetailPageParam argument)
        {
            this.queryParams.type = argument.type;
            this.queryParams.SID = argument.SID.AsEmptyIfNull();
        }
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("ntotal");
            items.Add("Total");
        }
    }

    /// <summary>
    /// Carries the filters the controller fills and the provider reads; the constructor sets
    /// OperatorId from the session.
    /// </summary>
    [Serializable]
    public class ArApBaseDetailPageParam : PageBaseParams
    {
        public ArApBaseDetailPageParam()
        {
            // 设置默认值
            this.OperatorId = SessionManager.EID;
        }
        public int OperatorId { get; set; }
        public string type { get; set; }
        public string SID { get; set; }
        public string BID { get; set; }
    }
    #endregion
}
