namespace TelriDor.Web.Manufacture.Core.Application.SubcontractQCRejectBill
{
    /// <summary>
    /// 单据子类型
    /// </summary>
    public enum BillSubTypeEnum
    {
        /// <summary>
        /// 不良品（由质检不合格行生成的退货单） (numbers not shown by the project)
        /// </summary>
        DefectProduct = 3851
    }
}
