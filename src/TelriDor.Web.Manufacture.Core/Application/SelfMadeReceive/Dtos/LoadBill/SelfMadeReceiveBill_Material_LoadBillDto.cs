
namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill
{
    /// <summary>
    /// 自制入库 自制入库单材料 查询
    /// </summary>
    public class SelfMadeReceiveBill_Material_LoadBillDto : SelfMadeReceiveBillMaterialEntity
    {
        #region 计量

        #endregion

        #region 源单辅助包装信息

        #endregion
    }
}
