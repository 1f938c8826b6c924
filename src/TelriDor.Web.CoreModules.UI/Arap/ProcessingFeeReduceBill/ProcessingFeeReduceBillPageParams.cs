using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.UI.Arap.ProcessingFeeReduceBill
{
    /// <summary>
    /// 应付加工费减少单页的页面参数
    /// </summary>
    public class ProcessingFeeReduceBillPageParams: BillPageBaseParams
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public ProcessingFeeReduceBillPageParams()
        {
        }
    }
}
