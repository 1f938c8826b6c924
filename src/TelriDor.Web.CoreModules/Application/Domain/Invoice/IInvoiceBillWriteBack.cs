namespace TelriDor.Web.CoreModules.Application.Domain.Invoice
{
    /// <summary>
    /// 发票临时单据回写
    /// </summary>
    public interface IInvoiceBillWriteBack
    {
        /// <summary>
        /// 数量更新
        /// </summary> 
        /// <param name="isExSelf">来源单据是否是自己</param>
        void Substract(bool isExSelf=false);

        /// <summary>
        /// 数量更新
        /// </summary>
        void Add();

        /// <summary>
        /// Sits beside the Substract and Add quantity updates.
        /// </summary>
        void Delete();
    }
}
