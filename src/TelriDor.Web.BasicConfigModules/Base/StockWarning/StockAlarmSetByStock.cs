/*
 * Supplies the grid data for one warehouse's alarm settings report.
 * StockAlarmSetByStockDataProvider runs Web_QueryStockAlarmSetStock with the current session user,
 * an optional product type filter and the warehouse KID held in StockAlarmSetByStockPageParam. It
 * registers four quantity columns as summary items. SetQueryParams swaps in a whole new parameter
 * object, so later queries use its values.
 */
using System;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Base.StockWarning
{


	[Serializable]
	public class StockAlarmSetByStockDataProvider : MemoryDataProviderBase<StockAlarmSetByStockPageParam>
	{

	    public StockAlarmSetByStockDataProvider(StockAlarmSetByStockPageParam queryParams)
			: base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, false)
		{
		}

        #region 查询

        /// <summary>
        /// 查询仓库的报警设置记录集
        /// </summary>
        /// <returns></returns>
        protected override System.Data.DataTable Query() {           
            using (var c = IocInstance.Resolve<IDbContextFactory>().Create()) {

                var d = new SqlDbParameters();
                // The operator comes from the live session rather than queryParams.OperatorId,
                // which was captured when the parameter object was created.
                d.Add("@OperatorId", SessionManager.EID);
                // A null PtypeID is passed through AsEmptyIfNull before it is sent, while KID goes
                // as an int.
                d.Add("@ptypeid", queryParams.PtypeID.AsEmptyIfNull());
                d.Add("@KID", queryParams.KID);
                return c.QueryDataTable("Web_QueryStockAlarmSetStock",d, null,
                    null, CommandType.StoredProcedure, true);
           }
      
        }

        #endregion

        #region 构建SummaryItem

        private void SetSummary(DataTable dt)
        {
        }
        /// <summary>
        /// Registers the stock total, upper limit, lower limit and order quantity result columns as
        /// summary items for the grid.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("sumqty");
            items.Add("uplimitqty");
            items.Add("downlimitqty");
            items.Add("orderqty");

        }
        #endregion

        #region 接收查询参数的方法
        /// <summary>
        /// Replaces the whole parameter object, so nothing from the previous one is kept.
        /// </summary>
        public override void SetQueryParams(StockAlarmSetByStockPageParam argument)
        {
            queryParams = argument;
        }
        #endregion

	}

	#region 查询请求参数
	///<summary>
	///库存上下限报警设置
	///</summary>
	[Serializable]
	[EntityClass(LowerCaseKey = true)]
	public class StockAlarmSetByStockPageParam : TelriDor.Web.Core.Pages.PageBaseParams
	{
        /// <summary>
        /// Defaults OperatorId to the session user when the object is created.
        /// </summary>
        public StockAlarmSetByStockPageParam()
		{
			OperatorId = SessionManager.EID;
		}

		public int OperatorId { get; set; }

        public string PtypeID { get; set; }

        public int KID { get; set; }

        public string KFullName { get; set; }
	}
	#endregion
}
