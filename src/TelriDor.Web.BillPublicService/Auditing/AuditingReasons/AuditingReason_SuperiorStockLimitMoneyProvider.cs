/*
 * An auditing reason that flags warehouse and product pairs where current stock plus the quantity
 * on the bill would exceed the stock-alarm upper limit. GetData folds the bill lines into a VALUES
 * table summed per product and warehouse. It joins that table to the alarm, warehouse, product and
 * stock tables and keeps only groups whose bill quantity plus stock is above the summed upper
 * limit. HandleExecute turns each returned row into a "warehouse, product" remark and fills the
 * dto with the reason title.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.BillPublicService.Auditing.AuditingReasons
{
    /// <summary>
    /// 库存报警审单--金额金额（库存金额+单据的基本单位折后金额）超过库存报警上限
    /// </summary>
    public class AuditingReason_SuperiorStockLimitMoneyProvider : AuditingReasonBase
    {
        public AuditingReason_SuperiorStockLimitMoneyProvider(IDbContextFactory factory) : base(factory) { }

        public override string[] ReasonKey()
        {
            // Both keys run the identical check; the key is never inspected in this provider.
            return new[] { AuditingReasonSet.SuperiorStockLimit.ToString()
                , AuditingReasonSet.AllSuperiorStockLimit.ToString() };
        }

        /// <summary>
        /// Row shape for GetData's query; the column aliases there correspond to these properties.
        /// </summary>
        class entity
        {
            /// <summary>
            /// 仓库ID
            /// </summary>
            public int KID { get; set; }

            /// <summary>
            /// 商品ID
            /// </summary>
            public int PID { get; set; }

            /// <summary>
            /// 报单数量
            /// </summary>
            public decimal BillQty { get; set; }

            /// <summary>
            /// 库存数量
            /// </summary>
            public decimal StockQty { get; set; }

            /// <summary>
            /// 库存报警上限
            /// </summary>
            public decimal UpQty { get; set; }

            /// <summary>
            /// 商品全称
            /// </summary>
            public string PFullname { get; set; }

            /// <summary>
            ///  仓库全称
            /// </summary>
            public string KFullname { get; set; }
        }

        protected override bool HandleExecute(out AuditingReasonVerifyDto dto)
        {
            dto = null;
            var details = this.Data.Details;
            if(details == null) return false;
            var data = GetData(details);
            // No rows over the limit means no dto and a false result.
            if (data == null || !(data.Count > 0)) return false;
            bool isResult = false;
            var results = new List<string>();
            foreach (var result in data)
            {
                isResult = true;
                results.Add(string.Format("仓库：{0},商品：{1}", result.KFullname, result.PFullname));
            }
            if (isResult)
            {
                dto = new AuditingReasonVerifyDto();
                dto.AuditingID = this.ReasonEntity.AuditingID;
                dto.AuditingLevel = this.ReasonEntity.AuditingLevel;
                dto.AuditingStepID = this.ReasonEntity.AuditingStepID;
                // Uses ReasonTitle directly, without formatting in any placeholder.
                dto.Reason = this.ReasonEntity.ReasonTitle;
                dto.Remarks = ResultListToString(results);
            }
            return isResult;
        }

        private IList<entity> GetData(IList<AuditingReasonDetailsParams> details)
        {
            IList<string> list = new List<string>();
            foreach (var item in details)
            {
                // The values are inserted straight into the SQL text. Lines without a product ID
                // are skipped, and no query runs when no line remains.
                if (item.PID == null) continue;
                // Example: PID 5, KID 2, Qty 3 becomes "(5,2,3) ".
                list.Add(string.Format("({0},{1},{2}) ", item.PID, item.KID, item.Qty));
            }
            if (list.Count == 0) return new List<entity>();
            var dataSql = string.Join(",", list);

            var sumSql = new StringBuilder();
            // Lines repeating a product and warehouse are summed first, e.g. quantities 3 and 4
            // for the same pair give one row with qty 7, so each pair is checked once.
            sumSql.AppendLine(string.Format(" SELECT PID,KID,ISNULL(sum(Qty),0) as qty FROM(VALUES{0})details(PID,KID,Qty) GROUP BY PID,KID ", dataSql));

            //明细数据
            var detailSql = new StringBuilder();
            // The inner join to Bas_StockAlarm means pairs without an alarm setting are never
            // flagged.
            detailSql.AppendLine(@" SELECT    sa.PID
                                    ,sa.KID
		                            ,s.FullName as kfullname
		                            ,p.FullName as pfullname
		                            ,ISNULL(SUM(d.qty),0) as billqty
		                            ,ISNULL(SUM(mgs.qty),0) as stockQty
		                            ,ISNULL(SUM( sa.UpLimitQty),0) upqty 
                            FROM    Bas_StockAlarm sa ");
            detailSql.AppendLine(string.Format("      INNER JOIN ({0}) d ON sa.KID = d.KID AND sa.PID = d.pid", sumSql.ToString()));
            // The left join to Main_GoodsStocks plus ISNULL lets a pair with no stock row count as
            // stock 0. Example: limit 100 and stock 95 flag a bill quantity of 7 (102 > 100), but
            // not 5, because the comparison is strict.
            detailSql.AppendLine(@"      INNER JOIN Bas_Stock s  ON sa.KID = s.KID
                                   INNER JOIN Bas_PType p ON sa.PID = p.PID
                                   LEFT JOIN Main_GoodsStocks mgs  ON mgs.KID = sa.KID AND mgs.PID = sa.PID
                            GROUP BY    sa.PID
                                       , sa.KID
                                       , s.FullName
                                       , p.FullName
                            HAVING   ISNULL(SUM(d.qty), 0) + ISNULL(SUM(mgs.qty), 0) > ISNULL(SUM(sa.UpLimitQty), 0)");
            // The query runs on its own context, separate from any transaction of the caller.
            using (var context = DBFactory.Create())
            { return context.Query<entity>(detailSql.ToString()).ToList(); }
        }
    }
}
