
namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save
{
    /// <summary>
    /// 自制入库 自制入库单材料 保存
    /// </summary>
    public class SelfMadeReceiveBill_Material_SaveDto : SelfMadeReceiveBillMaterialEntity
    {
        #region 计量

        #endregion

        #region 源单辅助包装信息

        #endregion
    }
}
