using Ac.Model.Accounting.IntelligentTransfer;
using Models;
using System.Collections.Generic;

namespace Ac.IBusiness.Accounting.IntelligentTransfer
{
    /// <summary>
    /// Turns end-of-period transfer templates into vouchers, or only previews them when IsPreview
    /// is true.
    /// </summary>
    public interface IIntelligentTransferListService
    {
        /// <summary>
        /// 批量生成或预览
        /// </summary>
        /// <param name="template"></param>
        /// <param name="IsPreview"></param>
        /// <returns></returns>
        ObjResult<List<string>> CreateVouchers(Ac_Bas_End_Transfer_Index_Dto[] template, bool IsPreview = false);

        /// <summary>
        /// 单个预览   templateId转换模板ID 
        /// </summary>
        /// <param name="templateId"></param>
        /// <returns></returns>
        List<Ac_Bill_Voucher_Item_Dto> PreviewVoucher(long templateId);
    }
}
