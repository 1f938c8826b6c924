/*
 * Member names matter, not values: BillFieldAttribute stores them through ToString, so renaming a
 * member changes the stored key.
 */
namespace TelriDor.Web.Models.Attributes
{
    /// <summary>
    /// 单据表体字段键（BillField 用）
    /// </summary>
    public enum BillFieldKeys
    {
        Billid,
        Billnumberid,
        Billtype,
        Frombillid,
        Frombillnumberid,
        Frombilltype,
        Id,
        Procedureid,
        Qty,
        Remarks,
        Showorder
    }
}
