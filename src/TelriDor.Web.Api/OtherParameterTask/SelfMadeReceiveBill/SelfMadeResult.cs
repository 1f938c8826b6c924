/*
 * Holds the rows returned by the two plan-bill queries in ApiSubcontractTaskBill. Each query
 * selects only some of these columns, so the members a query does not select keep their default
 * values.
 */
namespace TelriDor.Web.Api.OtherParameterTask.SelfMadeReceiveBill
{
    /// <summary>
    /// 计划单及下推结果
    /// </summary>
    public class SelfMadeResult
    {
        public long PlanBillNumberID { get; set; }

        public long PlanBillID { get; set; }

        public int PlanBillType { get; set; }

        public long FromBillNumberID { get; set; }

        public long FromBillID { get; set; }

        public int FromBillType { get; set; }

        public int RelativeProductRowID { get; set; }

        public int ProcedureType { get; set; }

        public long MaterialID { get; set; }

        public decimal ProductQty { get; set; }

        public decimal MaterialQty { get; set; }

        public decimal MaterialMQty { get; set; }

        public decimal MaterielFloatQty { get; set; }
    }
}
