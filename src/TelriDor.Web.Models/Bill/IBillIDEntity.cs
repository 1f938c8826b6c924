/*
 * A bill entity's keys: the bill type as an int, the bill number id and the row ID.
 */
namespace TelriDor.Web.Models.Bill
{
    /// <summary>
    /// 单据ID实体对象
    /// </summary>
    public interface IBillIDEntity : IEntity
    {
        int BillType { get; set; }
        long BillNumberID { get; set; }
        long ID { get; set; }
    }
}
