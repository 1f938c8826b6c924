using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Core.Arap.PreSettlePayBill.Domain
{
    /// <summary>
    /// 预结算业务逻辑接口
    /// </summary>
    public interface IPreSettlePayBillDomainService
    {
        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="entity">实体</param>
        /// <returns>操作成功标识和单据编号</returns>
        BillHandleResult Save(PreSettlePayBillEntity entity);

        /// <summary>
        /// 单据审核
        /// </summary>
        /// <param name="entity">实体</param>
        /// <returns>操作成功标识和单据编号</returns>
        BillHandleResult Pass(PreSettlePayBillEntity entity);

        /// <summary>
        /// 根据单据编号获取页面初始化字段
        /// </summary>
        /// <param name="billNumberID">单据编号</param>
        /// <returns>页面初始化字段</returns>
        PreSettlePayBillOutputEntity LoadBill(long billNumberID);
    }
}
