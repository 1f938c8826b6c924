/*
 * Lists each leaf warehouse the user may manage, with one product's alarm limits and stock there,
 * for the per-warehouse limit grid. Query converts the parameter object into strings and a product
 * id, then calls DoMutipleChoiceQuery. That method runs a text SQL query on Bas_Stock joined with
 * alarm settings and summed stock.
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
    /// <summary> 
    /// 库存商品仓库上下限报警设置
    /// </summary> 

    [Serializable]
    public class StockAlertSetDgDataProvider : MemoryDataProviderBase<StockAlertSetDgPageParam>
    {
        public StockAlertSetDgDataProvider(StockAlertSetDgPageParam queryParams)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {
        }

        #region 查询

        /// <summary>
        /// 查询商品在各仓库的上下限设置记录集
        /// </summary>
        /// <returns></returns>
        protected override System.Data.DataTable Query() {

            // unit1 and stypeid are already strings, so ToString returns them unchanged; a null
            // value throws NullReferenceException.
            var unit1 = queryParams.unit1.ToString();
            // An empty warehouse filter becomes "00000" before it reaches
            // F_GetAllManagerBaseTypeId.
            var ktypeid = string.IsNullOrEmpty(queryParams.ktypeid) ? "00000" : queryParams.ktypeid;
            var stypeid = queryParams.stypeid.ToString();
            var pid = queryParams.pid;
            return DoMutipleChoiceQuery(unit1, pid,ktypeid,stypeid);
        }

        public DataTable DoMutipleChoiceQuery(string unit1,int pid, string ktypeid,string stypeid)
        {
            var sql = "";
            sql = " select  @unit1 as unit1,k.KID,k.SID,k.typeid,k.usercode,k.fullname,isnull(s.UplimitQty,0) as UplimitQty, isnull(s.DownLimitQty, 0) as DownLimitQty,isnull(s.OrderQty, 0) as OrderQty,isnull(g.qty, 0) as sumqty ";
            sql += " from  dbo.Bas_Stock k ";
            sql += " left join (SELECT kid,isnull(UplimitQty,0) as UplimitQty,isnull(DownLimitQty,0) as DownLimitQty,isnull(OrderQty,0) AS OrderQty from Bas_StockAlarm where PID = @pid )s on k.KID = s.KID ";
            // Stock for the product is summed per warehouse so each KID joins as a single row;
            // stock rows of 3 and 5 for one warehouse give sumqty 8.
            sql += " left join ( select\tKID,sum(qty) as qty from Main_GoodsStocks where PID = @pid group by KID )g on g.KID = k.KID";
            sql += " where  k.sonnum = 0";
            sql += " AND k.KID IN (SELECT ID FROM F_GetAllManagerBaseTypeId(@ktypeid,4,@eid)) ";
            var p = new SqlDbParameters();
            p.Add("@unit1", unit1);
            p.Add("@pid", pid);
            p.Add("@ktypeid", ktypeid);
            p.Add("@sid", stypeid);
            p.Add("@eid", SessionManager.EID);
            using (var d = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return d.QueryDataTable(sql,p,null,null,CommandType.Text,true);
            }
           
        }

        #endregion

        #region 构建SummaryItem

        private void SetSummary(DataTable dt)
        {
        }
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
        /// Copies only unit1, ktypeid and stypeid; pid keeps the value given at construction.
        /// </summary>
        public override void SetQueryParams(StockAlertSetDgPageParam argument)
        {
            this.queryParams.unit1 = argument.unit1;
            this.queryParams.ktypeid = argument.ktypeid;
            this.queryParams.stypeid = argument.stypeid;
        }
        #endregion

    }
}
