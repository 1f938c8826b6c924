
namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill
{
    /// <summary>
    /// 自制入库 自制入库单产成品 查询
    /// </summary>
    public class SelfMadeReceiveBill_Product_LoadBillDto : SelfMadeReceiveBillProductEntity
    {
        #region 计量

        #endregion

        #region 段信息

        #endregion

        #region 实际物流方案

        #endregion

        #region 辅助包装物信息

        #endregion

        #region 批次

        #endregion

        #region 源单自定义项

        #endregion
    }
}
