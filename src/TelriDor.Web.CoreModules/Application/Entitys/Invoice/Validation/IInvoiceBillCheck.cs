using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Entitys.Invoice.Validation
{
    /// <summary>
    /// 发票单据检测
    /// </summary>
    public interface IInvoiceBillCheck
    {
        /// <summary>
        /// 检查关联单据是否静止开票
        /// </summary>
        /// <returns></returns>
        List<ValidationResult> CheckSourceBillIsStop();

    }
}
