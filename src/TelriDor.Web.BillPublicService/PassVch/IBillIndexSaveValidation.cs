namespace TelriDor.Web.BillPublicService.PassVch
{
    using TelriDor.Web.Core.Billings;

    /// <summary>
    /// 单据审核验证接口
    /// </summary>
    public interface IBillIndexSaveValidation : IBillBaseServiceManager, Galbenia.Dependency.ITransientDependency
    {
        /// <summary>
        /// 检查做单日期，管理日期
        /// </summary>
        void CheckBillDate(BillIndexSaveValidationEntity entity);
    }
}
