/*
 * Fills in today's date range and a data source for the page, and the data source turns the page
 * parameters into arguments for the Web_VipCzXfDetail stored procedure. VipCzDetailDataSource
 * keeps the parameters given to its constructor or to SetQueryParams, and each call to Query reads
 * them again. OperatorID is set from the session's EID when the parameter object is created.
 */
using System;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Query.TypedArgumnets;
using JalviTec.ORM;

namespace TelriDor.Web.VipModules.UI.VipCzDetail
{
    public class VipCzDetail : ParamsPagerController<VipCzDetailPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The date range defaults to today through today.
            Context["startdate"] = DateTime.Now.ToString("yyyy-MM-dd"); 
            Context["enddate"] = DateTime.Now.ToString("yyyy-MM-dd");
            Context["VipCzCxDataSource"] = new VipCzDetailDataSource(pageParams);
            Context["IsVisibleSType"]= VersionInfo.IsS9Version();
        }
    }
    /// <summary>
    /// 数据来源
    /// </summary>
    [Serializable]
    public class VipCzDetailDataSource : MemoryDataProviderBase<VipCzDetailPageParams>
    {
        #region Defined
        /// <summary>
        /// Query opens its own ERP context, so it does not use the connection string passed to the
        /// base constructor.
        /// </summary>
        public VipCzDetailDataSource(VipCzDetailPageParams param) : base(ConnectionUtils.GetSessionConnectionString, param, true)//参数设置
        {
        }

        /// <summary>
        /// Stores the page parameters that Query reads.
        /// </summary>
        public override void SetQueryParams(VipCzDetailPageParams argument)//PagerQueryParams参数、
        {

            queryParams = argument;
        }

        /// <summary>
        /// All filters go to Web_VipCzXfDetail as parameters. Empty or null values are passed
        /// through unchanged.
        /// </summary>
        protected override DataTable Query()
        {
            var queryParam = new SqlDbParameters();
            queryParam.Add("@OperatorID", queryParams.OperatorID);
            queryParam.Add("@StartDate", queryParams.StartDate);
            queryParam.Add("@EndDate", queryParams.EndDate);
            queryParam.Add("@CardNo", queryParams.CardNo);
            queryParam.Add("@TypeID", queryParams.TypeID);
            queryParam.Add("@SID", queryParams.SID);
            queryParam.Add("@BillType", queryParams.BillType);
            queryParam.Add("@EID", queryParams.EID);
            // Each Query call creates and disposes a new context. The parameter list is built
            // before the context is opened.
            using (var ctx = IocInstance.Resolve<IDbContextFactory>(Constant.ERP).Create())
            {
                // The table is returned as the procedure gives it, with no filtering or paging
                // here.
                return ctx.QueryDataTable("Web_VipCzXfDetail", queryParam, commandType: CommandType.StoredProcedure);
            }
        }
        #endregion
    }
    [Serializable]
    public class VipCzDetailPageParams : PageBaseParams
    {
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string CardNo { get; set; }
        public int TypeID { get; set; }
        public string SID { get; set; }
        public string BillType { get; set; }
        public string EID { get; set; }
        //提前将对应的参数设置为有初始值的
        public int OperatorID { get; set; } = SessionManager.EID;
    }

}
