namespace TelriDor.Web.Models
{
    /// <summary>
    /// 单据账户明细 (the multiple-account rows, ATypeDetailEntity)
    /// </summary>
    public class BillAtypeDetailEntity
    {
    }
}
