namespace TelriDor.Web.Models.WholeBillImport
{
    /// <summary>
    /// 整单导入的主表: 单据号ID + 单据类型
    /// </summary>
    public interface IWholeBillEntity
    {
        long BillNumberID { get; set; }

        int BillType { get; set; }
    }
}
