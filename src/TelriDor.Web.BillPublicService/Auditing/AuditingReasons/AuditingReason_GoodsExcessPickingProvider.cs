/*
 * Detects over-picking: the current bill, together with other posted bills drawn from the same
 * source lines, takes more than a source line's quantity less its returned material. HandleExecute
 * goes on only when some detail line links to a source bill. GetData then runs one SQL query over
 * the source bill's detail table and the detail table of the current bill's type. It combines the
 * difference for each source line with the current bill's grouped quantities. Every product left
 * with a positive excess becomes one line in the remarks of the returned AuditingReasonVerifyDto.
 */
using System.Collections.Generic;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using System.Data;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Config;
using System.Data.SqlClient;
using JalviTec.ORM;

namespace TelriDor.Web.BillPublicService.Auditing.AuditingReasons
{
    /// <summary>
    /// 超额领料审核
    /// </summary>
    public class AuditingReason_GoodsExcessPickingProvider : AuditingReasonBase
    {
        public AuditingReason_GoodsExcessPickingProvider(IDbContextFactory factory)
            : base(factory)
        {
        }

        public override string[] ReasonKey()
        {
            return new string[] { AuditingReasonSet.GoodsExcessPicking.ToString() };
        }
        protected override bool HandleExecute(out AuditingReasonVerifyDto dto)
        {
            dto = null;

            // Without a detail line that points to a source bill (positive type and number id)
            // there is nothing to compare, and GetData relies on at least one such line existing.
            if (Data.Details == null || !Data.Details.Any(a => a.FromBillType > 0 && a.FromBillNumberId > 0))
                return false;
            //操作数据
            var val = GetData(Data.Details);
            //判断是否超额领料，如果是生成相应的信息

            if (val == null || !(val.Count > 0)) return false;
            var isReason = false;
            var strs = new List<string>();
            foreach (var item in val)
            {
                isReason = true;
                // Every element of val already has a positive excess, so any element makes the
                // result true; the product name comes from the first detail line with the same
                // PID.
                strs.Add(string.Format("{0},超额数量{1}",
                    Data.Details.FirstOrDefault(a => a.PID == item.PID).Fullname,
                    DigitConfigSetting.FormaDigit(item.ExcessQTY, DigitType.Qty)));

            }
            if (isReason)
            {
                // The reason is the configured title, and the per-product lines are joined into
                // the remarks by ResultListToString.
                dto = new AuditingReasonVerifyDto();
                dto.AuditingID = ReasonEntity.AuditingID;
                dto.AuditingLevel = ReasonEntity.AuditingLevel;
                dto.AuditingStepID = ReasonEntity.AuditingStepID;
                dto.Reason = ReasonEntity.ReasonTitle;
                dto.Remarks = ResultListToString(strs);
            }

            return isReason;
        }

        private IList<EntityData> GetData(IList<AuditingReasonDetailsParams> details)
        {
            // The first linked line's FromBillType alone picks the source detail table and the
            // @fromtype filter, so all source lines are read as that one type.
            var typet = details.Where(a => a.FromBillType > 0 && a.FromBillNumberId > 0).
                                FirstOrDefault().FromBillType;
            //获取SQL
            var sql = string.Format(
                    @"select a.billnumberid FromBillNumberId,a.billtype FromBillType,a.id FromBillId,isnull(b.SumQty,0)-a.Qty-a.MaterialBackQty DifferenceQTY from {0} a
                        left join (select taskbillnumberid,taskbilltype,taskbillid,Sum(Qty) SumQty from {1} 
                        where taskbillnumberid in (select a from dbo.f_split(@frombillnumberids,',')) and taskbilltype=@fromtype and taskbillid>0 and draft=0 and redword=0 and (billnumberid<>@billnumberid or billtype<>@billtype)
                        Group by taskbillnumberid,taskbilltype,taskbillid) b  on b.taskbillnumberid=a.billnumberid and b.taskbilltype=a.billtype and b.taskbillid=a.id 
                        where a.billnumberid in (select a from dbo.f_split(@frombillnumberids,',')) and billtype=@fromtype; ",
                        BillTypeOfTable.GetDetailTable((BillType)typet).ToString(),
                        BillTypeOfTable.GetDetailTable((BillType)Data.BillType).ToString());
            // The query returns one row per source detail line. Its DifferenceQTY is the quantity
            // already taken by other non-draft, non-red-word bills of this bill type, minus the
            // line's Qty and MaterialBackQty. The current bill is left out of that sum, because
            // its own quantities are added from the details.
            var param = new SqlDbParameters();
            // The source bill number ids are passed as one de-duplicated, comma-separated string,
            // which the SQL hands to dbo.f_split.
            param.Add("@frombillnumberids", string.Join(",",
                                                details.Where(a => a.FromBillType > 0 && a.FromBillNumberId > 0).
                                                Select(a => a.FromBillNumberId).Distinct()));
            param.Add("@billnumberid", Data.BillNumberId);
            param.Add("@billtype", Data.BillType);
            param.Add("@fromtype", typet);


            //获取源单数量
            var result = new List<Result>();
            // The context is created from the factory and disposed right after the single read.
            using (var db = this.DBFactory.Create())
            {
                result = db.Query<Result>(sql, param).ToList();
            }

            // Detail lines are grouped by source line and product, so several lines that draw on
            // the same source line for the same product are summed before they are compared.
            var gourp = details.Where(a => a.FromBillNumberId > 0 && a.FromBillType > 0 && a.FromBillId > 0).
                                GroupBy(a => new { FromBillNumberId = a.FromBillNumberId, FromBillId = a.FromBillId, FromBillType = a.FromBillType, PID = a.PID });
            //使用获取的原单数量进行二次运算
            return (result.
                    SelectMany(l => gourp, (l, e) => new { l, e }).
                    Where(a => a.e.Key.FromBillId == a.l.FromBillId && a.e.Key.FromBillNumberId == a.l.FromBillNumberId && a.e.Key.FromBillType == a.l.FromBillType).
                    Select(a =>
                                new EntityData
                                {
                                    PID = a.e.Key.PID ?? 0,
                                    ExcessQTY = a.l.DifferenceQTY + a.e.Sum(b => b.Qty) ?? decimal.Zero
                                })).Where(a => a.ExcessQTY > decimal.Zero).ToList();
        }

        /// <summary>
        /// One row of the query. Example: source Qty 10, MaterialBackQty 0 and 6 taken by other
        /// bills give DifferenceQTY -4. A current-bill group of 5 then gives ExcessQTY 1 and is
        /// reported, while a group of 4 gives 0 and is dropped.
        /// </summary>
        private class Result
        {
            public long FromBillNumberId { get; set; }
            public long FromBillType { get; set; }
            public long FromBillId { get; set; }
            public decimal DifferenceQTY { get; set; }
        }

        /// <summary>
        /// Per-product excess; PID falls back to 0 when the grouped detail has no product id.
        /// </summary>
        private class EntityData
        {
            public int PID { get; set; }
            public decimal ExcessQTY { get; set; }
        }
    }
}
