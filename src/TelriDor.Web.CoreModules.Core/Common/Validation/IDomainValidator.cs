namespace TelriDor.Web.CoreModules.Core.Common.Validation
{
    /// <summary>
    /// 领域校验器接口
    /// </summary>
    public interface IDomainValidator
    {
        /// <summary>
        /// 常规校验
        /// </summary>
        void ProcessValidation();

        /// <summary>
        /// 单据索引校验
        /// </summary>
        void CheckBillIndex();

        /// <summary>
        /// 单据明细校验
        /// </summary>
        void CheckBillDetails();

        /// <summary>
        /// 单据尾校验
        /// </summary>
        void CheckBillEnd();

        /// <summary>
        /// 保存前单据索引校验
        /// </summary>
        void BeforeSaveIndexValidate();

        /// <summary>
        /// 单据审核校验
        /// </summary>
        void PassProcessValidation();
    }
}
