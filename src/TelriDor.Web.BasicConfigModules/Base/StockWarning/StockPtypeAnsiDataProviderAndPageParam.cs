/*
 * Feeds the stock warning analysis grid. StockPtypeAnsiDataProvider sends the date range, the
 * warehouse KID and the four decimal factors held in StockPtypeAnsiPageParam to
 * Web_QueryStockPtypeAnsi. It also sends the session user and the user's SID setting, and
 * registers twelve summary columns. SetQueryParams replaces the whole parameter object, so later
 * queries use the new one.
 */
using System;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using JalviTec.ORM;


namespace TelriDor.Web.BasicConfigModules.Base.StockWarning
{

    /// <summary> 
    /// 库存商品预警分析
    /// </summary> 

    [Serializable]
    public class StockPtypeAnsiDataProvider : MemoryDataProviderBase<StockPtypeAnsiPageParam>
    {
        public StockPtypeAnsiDataProvider(StockPtypeAnsiPageParam queryParams)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, true)
        {
        }

        #region 查询

        /// <summary>
        /// 查询商品信息
        /// </summary>
        /// <returns></returns>
        protected override System.Data.DataTable Query() {           
            using (var c = IocInstance.Resolve<IDbContextFactory>().Create()) {
                var p = new SqlDbParameters();
                p.Add("@OperatorId", SessionManager.EID);
                // StartDate and EndDate are sent as strings without parsing.
                p.Add("@StartDate", queryParams.StartDate);
                p.Add("@EndDate", queryParams.EndDate);
                p.Add("@KID", queryParams.KID);
                p.Add("@Dhkc", queryParams.Dhkc);
                p.Add("@Sxgs", queryParams.Sxgs);
                p.Add("@Xxgs", queryParams.Xxgs);
                p.Add("@Xsts", queryParams.Xsts);
                // SID comes from the user settings, not from queryParams.SID, which Query never
                // reads.
                p.Add("@SID", Web.Config.UserInfoSetting.SID);
                // A null displaystop is set to "0" on queryParams itself, so the default persists
                // for later queries. An empty string is passed unchanged.
                if (queryParams.displaystop == null)
                {
                    queryParams.displaystop = "0";
                }
                p.Add("@displaystop", queryParams.displaystop);
                return c.QueryDataTable("Web_QueryStockPtypeAnsi", p,
                    null, null, CommandType.StoredProcedure, true);
           }
        }

        #endregion

        #region 构建SummaryItem

        private void SetSummary(DataTable dt)
        {
        }
        /// <summary>
        /// Registers twelve summary columns: quantities, limit figures, totals, cost total and
        /// maoli.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("qty");
            items.Add("rjqty");
            items.Add("kcqty");
            items.Add("uplimitqty");
            items.Add("sxgsqty");
            items.Add("orderqty");
            items.Add("dhkcqty");
            items.Add("downlimitqty");
            items.Add("xxgsqty");
            items.Add("total");
            items.Add("costtotal");
            items.Add("maoli");

        }
        #endregion


        #region 接收查询参数的方法
        public override void SetQueryParams(StockPtypeAnsiPageParam argument)
        {
            queryParams = argument;
        }
        #endregion


    }



    /// <summary>
    /// 库存商品预警分析
    /// </summary>
    [Serializable]
    public class StockPtypeAnsiPageParam : PageBaseParams
    {

        /// <summary>
        /// Stamps OperatorId from the session, but Query sends the session user directly instead.
        /// </summary>
        public StockPtypeAnsiPageParam()
        {
            OperatorId = SessionManager.EID;
        }
        ///<summary>
        /// 授权人员id
        ///</summary>		
        public int OperatorId
        {
            get;
            set;
        }


        ///<summary>
        /// 开始日期
        ///</summary>		
        public string StartDate
        {
            get;
            set;
        }


        ///<summary>
        /// 截止日期
        ///</summary>		
        public string EndDate
        {
            get;
            set;
        }

        public int KID
        {
            get;
            set;
        }
        /// <summary>
        /// Dhkc, Sxgs, Xxgs and Xsts are sent to the procedure under parameters of the same names.
        /// </summary>
        public decimal Dhkc
        {
            get;
            set;
        }
        public decimal Sxgs
        {
            get;
            set;
        }

        public decimal Xxgs
        {
            get;
            set;
        }
        public decimal Xsts
        {
            get;
            set;
        }

        public int SID
        {
            get;
            set;
        }

        public string displaystop { get; set; }

    }
}
