/*
 * Runs the Comm_StockChangeRepLine stored procedure for one page of the linear stock in/out report
 * and keeps its totals. Query turns the grid's first-row index and page size into a 1-based page
 * number and binds the filters from queryParams, using empty strings or "00000" where they are
 * unset. It takes the total row count from the @RowCount output parameter and copies the single
 * totals row of the second result set into the inherited sumData. AddSummaryItems copies those
 * keys into the grid's summary collection, and DoSum returns sumData with the stored row count, so
 * totals exist only after Query has run.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using DbType = System.Data.DbType;
using System.Web;

namespace TelriDor.Web.ReportModules.Stocks.InOutStockTotal.InOutStockTotalLine
{
    [Serializable]
    public class InOutStockTotalLineDataProvider : SpDataProviderBase<InOutStockTotalLinePageParam>
    {
        /// <summary>
        /// Uses the session connection string, so queries run against the current session's
        /// database; IsFirstSkipQuery is set to false for this provider whatever the base default
        /// is.
        /// </summary>
        public InOutStockTotalLineDataProvider(InOutStockTotalLinePageParam param)
            : base(ConnectionUtils.GetSessionConnectionString,param, true)
        {
            IsFirstSkipQuery = false;
        }
  
        public override void SetQueryParams(InOutStockTotalLinePageParam argument)
        {
            // The whole parameter object is replaced; the tree provider can instead change just
            // ParID.
            queryParams = argument;
        }

        /// <summary>
        /// 数据源查询
        /// </summary>
        /// <param name="first">起始行索引</param>
        /// <param name="count">每页显示数量</param>
        /// <returns></returns>
        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters p = new SqlDbParameters();
            // The page number is 1-based. With first 0 and count 20 it is ceil(1/20) = 1; with
            // first 40 and count 20 it is ceil(41/20) = 3. The decimal cast keeps the division
            // fractional so Math.Ceiling rounds up, and count 0 skips the division and keeps page
            // 1.
            decimal pageIndex = 1;
            if (count != 0)
            {
                pageIndex = Math.Ceiling(((decimal)first + 1) / count);
            }
            p.Add("@OperatorID", SessionManager.EID);
            p.Add("@StartDate", queryParams.StartDate);
            p.Add("@EndDate", queryParams.EndDate);
            p.Add("@PID", queryParams.PID);
            // A null or empty ParID is sent as "00000".
            p.Add("@ParID", string.IsNullOrEmpty(queryParams.ParID) ? "00000" : queryParams.ParID); 
            p.Add("@KID", queryParams.KID.AsEmptyIfNull());
            p.Add("@EID", queryParams.EID.AsEmptyIfNull());
            p.Add("@Categoryid", queryParams.Categoryid.AsEmptyIfNull());
            p.Add("@unittype", queryParams.unittype);
            // Unset free-text filters reach the procedure as empty strings rather than nulls.
            p.Add("@UserCode", queryParams.UserCode==null?"":queryParams.UserCode);
            p.Add("@FullName", queryParams.FullName==null?"":queryParams.FullName);
            p.Add("@EntryCode", queryParams.EntryCode==null?"":queryParams.EntryCode);
            p.Add("@standard", queryParams.Standard == null ? "" : queryParams.Standard);
            p.Add("@type", queryParams.Type == null ? "" : queryParams.Type);
            p.Add("@producingarea", queryParams.ProducingArea == null ? "" : queryParams.ProducingArea);
            p.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());
            p.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
            // PageNo is passed as a decimal, though Math.Ceiling makes it a whole number.
            p.Add("@PageNo", pageIndex); 
            p.Add("@PageSize", count);
            // @RowCount is an output parameter holding the count over all pages, and it is read
            // back after execution.
            p.Add("@RowCount", 0, DbType.Int32, ParameterDirection.Output);
            DataTable[] tables = null;
            using (var context = this.DbContextFactory.Create())
            {
                // The procedure must return at least two tables, the page rows first and the
                // totals row second; with fewer, indexing tables[1] throws
                // IndexOutOfRangeException.
                tables = context.ExecuteProcedureEx("Comm_StockChangeRepLine", p, commandType: CommandType.StoredProcedure);
            }
            //读取总记录数
            this.SetItemCount(p.Get<int>("@RowCount"));
            //添加合计
            if (tables[1].Rows.Count > 0)
            {
                // sumData is cleared only when a totals row exists. Each query's totals then
                // replace the previous ones, but an empty totals table leaves the earlier values
                // in place.
                sumData.Clear();
               
                // Each key must equal both the column name in the totals row and the key
                // AddSummaryItems reads. A missing column makes the DataRow indexer throw
                // ArgumentException, and DBNull values are stored unchanged.
                sumData.Add("sqcqty", tables[1].Rows[0]["sqcqty"]);//上期余额
                sumData.Add("sqctotal", tables[1].Rows[0]["sqctotal"]);//上期余额
                sumData.Add("buyqty", tables[1].Rows[0]["buyqty"]);//采购入库
                sumData.Add("buytotal", tables[1].Rows[0]["buytotal"]);//采购入库
                sumData.Add("salebackqty", tables[1].Rows[0]["salebackqty"]);//销售出退
                sumData.Add("salebacktotal", tables[1].Rows[0]["salebacktotal"]);//销售出退
                sumData.Add("retailbackqty", tables[1].Rows[0]["retailbackqty"]);//零售出退
                sumData.Add("retailbacktotal", tables[1].Rows[0]["retailbacktotal"]);//零售出退
                sumData.Add("overflowqty", tables[1].Rows[0]["overflowqty"]);//盘盈入库
                sumData.Add("overflowtotal", tables[1].Rows[0]["overflowtotal"]);//盘盈入库
                sumData.Add("tjdbrkqty", tables[1].Rows[0]["tjdbrkqty"]);//调进调拨入库
                sumData.Add("tjdbrktotal", tables[1].Rows[0]["tjdbrktotal"]);//调进调拨入库
                sumData.Add("bjdbrkqty", tables[1].Rows[0]["bjdbrkqty"]);//不进调拨入库
                sumData.Add("bjdbrktotal", tables[1].Rows[0]["bjdbrktotal"]);//不进调拨入库
                sumData.Add("dbthrkqty", tables[1].Rows[0]["dbthrkqty"]);//调拨退货入库
                sumData.Add("dbthrktotal", tables[1].Rows[0]["dbthrktotal"]);//调拨退货入库
                sumData.Add("cghrqty", tables[1].Rows[0]["cghrqty"]);//残次品入库
                sumData.Add("cghrtotal", tables[1].Rows[0]["cghrtotal"]);//残次品入库
                sumData.Add("xshrqty", tables[1].Rows[0]["xshrqty"]);//消售品入库
                sumData.Add("xshrtotal", tables[1].Rows[0]["xshrtotal"]);//消售品入库
                sumData.Add("saleqty", tables[1].Rows[0]["saleqty"]);//销售出库
                sumData.Add("saletotal", tables[1].Rows[0]["saletotal"]);//销售出库
                sumData.Add("retaiqty", tables[1].Rows[0]["retaiqty"]);//零售出库
                sumData.Add("retaitotal", tables[1].Rows[0]["retaitotal"]);//零售出库
                sumData.Add("buybackqty", tables[1].Rows[0]["buybackqty"]);//购买入退
                sumData.Add("buybacktotal", tables[1].Rows[0]["buybacktotal"]);//购买入退
                sumData.Add("loseqty", tables[1].Rows[0]["loseqty"]);//损溢出库
                sumData.Add("losetotal", tables[1].Rows[0]["losetotal"]);//损溢出库
                sumData.Add("tjdbckqty", tables[1].Rows[0]["tjdbckqty"]);//调进调拨出库
                sumData.Add("tjdbcktotal", tables[1].Rows[0]["tjdbcktotal"]);//调进调拨出库
                sumData.Add("bjdbckqty", tables[1].Rows[0]["bjdbckqty"]);//不进调拨出库
                sumData.Add("bjdbcktotal", tables[1].Rows[0]["bjdbcktotal"]);//不进调拨出库
                sumData.Add("cghcqty", tables[1].Rows[0]["cghcqty"]);//采购退货出库
                sumData.Add("cghctotal", tables[1].Rows[0]["cghctotal"]);//采购退货出库
                sumData.Add("xshcqty", tables[1].Rows[0]["xshcqty"]);//消售品出库
                sumData.Add("xshctotal", tables[1].Rows[0]["xshctotal"]);//消售品出库
                sumData.Add("integralckqty", tables[1].Rows[0]["integralckqty"]);//积分兑换出库
                sumData.Add("integralcktotal", tables[1].Rows[0]["integralcktotal"]);//积分兑换出库
                sumData.Add("otheroutqty", tables[1].Rows[0]["otheroutqty"]);//其他出库
                sumData.Add("otherouttotal", tables[1].Rows[0]["otherouttotal"]);//其他出库
                sumData.Add("otherinqty", tables[1].Rows[0]["otherinqty"]);//其他入库
                sumData.Add("otherintotal", tables[1].Rows[0]["otherintotal"]);//其他入库
                // The closing balance pair and kcchange sit mid-list here but are read by key, so
                // their position in sumData does not change what AddSummaryItems adds.
                sumData.Add("bqcqty", tables[1].Rows[0]["bqcqty"]);//本期结存
                sumData.Add("bqctotal", tables[1].Rows[0]["bqctotal"]);//本期结存
                // kcchange is stored as a single value with no qty/total pair.
                sumData.Add("kcchange", tables[1].Rows[0]["kcchange"]);//库存变化
                sumData.Add("packetrkqty", tables[1].Rows[0]["packetrkqty"]);//包装拆零入库
                sumData.Add("packetrktotal", tables[1].Rows[0]["packetrktotal"]);//包装拆零入库
                sumData.Add("packetckqty", tables[1].Rows[0]["packetckqty"]);//包装拆零出库
                sumData.Add("packetcktotal", tables[1].Rows[0]["packetcktotal"]);//包装拆零出库

                // The material, sub-material and finished-goods return pairs follow the same key
                // rule; renaming one means changing it here, in AddSummaryItems and in the
                // procedure's totals columns.
                sumData.Add("materialqty", tables[1].Rows[0]["materialqty"]);//主料数量
                sumData.Add("materialtotal", tables[1].Rows[0]["materialtotal"]);//主料金额
                sumData.Add("materiabackqty", tables[1].Rows[0]["materiabackqty"]);//主料退库数量
                sumData.Add("materiabacktotal", tables[1].Rows[0]["materiabacktotal"]);//主料退库金额
                sumData.Add("recieveqty", tables[1].Rows[0]["recieveqty"]);//主料领用数量
                sumData.Add("recievetotal", tables[1].Rows[0]["recievetotal"]);//主料领用金额

                sumData.Add("submaterialqty", tables[1].Rows[0]["submaterialqty"]);//辅料数量
                sumData.Add("submaterialtotal", tables[1].Rows[0]["submaterialtotal"]);//辅料金额
                sumData.Add("submateriabackqty", tables[1].Rows[0]["submateriabackqty"]);//辅料退库数量
                sumData.Add("submateriabacktotal", tables[1].Rows[0]["submateriabacktotal"]);//辅料退库金额
                sumData.Add("subrecieveqty", tables[1].Rows[0]["subrecieveqty"]);//辅料领用数量
                sumData.Add("subrecievetotal", tables[1].Rows[0]["subrecievetotal"]);//辅料领用金额

                sumData.Add("subbackqty", tables[1].Rows[0]["subbackqty"]);//成品退库数量
                sumData.Add("subbacktotal", tables[1].Rows[0]["subbacktotal"]);//成品退库金额
            }
            // Only the page rows are returned; the totals reach the grid through sumData.
            return tables[0];
        }
        
        /// <summary>
        /// 添加合计项到列表中
        /// </summary>
        /// <param name="items">合计项集合</param>
        /// <param name="sumData">合计数据</param>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // Nothing is added while sumData is empty. The parameter hides the field of the same
            // name, so every value below comes from the argument.
            if (sumData.Count > 0)
            {
                //上期余额
                items.Add("sqcqty", sumData["sqcqty"]);
                items.Add("sqctotal", sumData["sqctotal"]);
                //采购入库
                items.Add("buyqty", sumData["buyqty"]);
                items.Add("buytotal", sumData["buytotal"]);
                //销售出退
                items.Add("salebackqty", sumData["salebackqty"]);
                items.Add("salebacktotal", sumData["salebacktotal"]);
                //零售出退
                items.Add("retailbackqty", sumData["retailbackqty"]);
                items.Add("retailbacktotal", sumData["retailbacktotal"]);
                //盘盈入库
                items.Add("overflowqty", sumData["overflowqty"]);
                items.Add("overflowtotal", sumData["overflowtotal"]);
                //调进调拨入库
                items.Add("tjdbrkqty", sumData["tjdbrkqty"]);
                items.Add("tjdbrktotal", sumData["tjdbrktotal"]);
                //不进调拨入库
                items.Add("bjdbrkqty", sumData["bjdbrkqty"]);
                items.Add("bjdbrktotal", sumData["bjdbrktotal"]);
                //调拨退货入库
                items.Add("dbthrkqty", sumData["dbthrkqty"]);
                items.Add("dbthrktotal", sumData["dbthrktotal"]);
                //残次品入库
                items.Add("cghrqty", sumData["cghrqty"]);
                items.Add("cghrtotal", sumData["cghrtotal"]);
                //报损品入库
                items.Add("xshrqty", sumData["xshrqty"]);
                items.Add("xshrtotal", sumData["xshrtotal"]);
                //销售出库
                items.Add("saleqty", sumData["saleqty"]);
                items.Add("saletotal", sumData["saletotal"]);
                //零售出库
                items.Add("retaiqty", sumData["retaiqty"]);
                items.Add("retaitotal", sumData["retaitotal"]);
                //购买入退出库
                items.Add("buybackqty", sumData["buybackqty"]);
                items.Add("buybacktotal", sumData["buybacktotal"]);
                //损溢出库
                items.Add("loseqty", sumData["loseqty"]);
                items.Add("losetotal", sumData["losetotal"]);
                //调进调拨出库
                items.Add("tjdbckqty", sumData["tjdbckqty"]);
                items.Add("tjdbcktotal", sumData["tjdbcktotal"]);
                //不进调拨出库
                items.Add("bjdbckqty", sumData["bjdbckqty"]);
                items.Add("bjdbcktotal", sumData["bjdbcktotal"]);
                //采购退货出库
                items.Add("cghcqty", sumData["cghcqty"]);
                items.Add("cghctotal", sumData["cghctotal"]);
                //报损品出库
                items.Add("xshcqty", sumData["xshcqty"]);
                items.Add("xshctotal", sumData["xshctotal"]);
                //销售兑换积分出库
                items.Add("integralckqty", sumData["integralckqty"]);
                items.Add("integralcktotal", sumData["integralcktotal"]);
                //其他出库
                items.Add("otheroutqty", sumData["otheroutqty"]);
                items.Add("otherouttotal", sumData["otherouttotal"]);
                //其他入库
                items.Add("otherinqty", sumData["otherinqty"]);
                items.Add("otherintotal", sumData["otherintotal"]);
                //包装拆零入库
                items.Add("packetrkqty", sumData["packetrkqty"]);
                items.Add("packetrktotal", sumData["packetrktotal"]);
                //包装拆零出库
                items.Add("packetckqty", sumData["packetckqty"]);
                items.Add("packetcktotal", sumData["packetcktotal"]);

                // Values pass through unchanged, so a DBNull stored by Query reaches the summary
                // item as DBNull.
                items.Add("materialqty", sumData["materialqty"]);//主料数量
                items.Add("materialtotal", sumData["materialtotal"]);//主料金额
                items.Add("materiabackqty", sumData["materiabackqty"]);//主料退库数量
                items.Add("materiabacktotal", sumData["materiabacktotal"]);//主料退库金额
                items.Add("recieveqty", sumData["recieveqty"]);//主料领用数量
                items.Add("recievetotal", sumData["recievetotal"]);//主料领用金额

                items.Add("submaterialqty", sumData["submaterialqty"]);//辅料数量
                items.Add("submaterialtotal", sumData["submaterialtotal"]);//辅料金额
                items.Add("submateriabackqty", sumData["submateriabackqty"]);//辅料退库数量
                items.Add("submateriabacktotal", sumData["submateriabacktotal"]);//辅料退库金额
                items.Add("subrecieveqty", sumData["subrecieveqty"]);//辅料领用数量
                items.Add("subrecievetotal", sumData["subrecievetotal"]);//辅料领用金额

                items.Add("subbackqty", sumData["subbackqty"]);//成品退库数量
                // After this pair, the closing balance and kcchange are added last, whatever order
                // Query stored them in.
                items.Add("subbacktotal", sumData["subbacktotal"]);//成品退库金额
                //本期结存
                items.Add("bqcqty", sumData["bqcqty"]);
                items.Add("bqctotal", sumData["bqctotal"]);
                //库存变化
                items.Add("kcchange", sumData["kcchange"]);
            }
        }
        /// <summary>
        /// 返回稍后要呈现于 UI 中的合计项集合，在 CustomGrid 控件客户端显示脚本生成时被调用。
        /// </summary>
        /// <returns></returns>

        protected override IHashObject DoSum(out int itemCount)
        {
            // itemCount comes from the inherited rowCount store under "intRowCount" and defaults
            // to 0 when absent. The totals are the sumData left by the last Query and are not
            // recomputed here.
            itemCount = rowCount.GetValue<int>("intRowCount", 0);
            return sumData;
        }
    }
}
