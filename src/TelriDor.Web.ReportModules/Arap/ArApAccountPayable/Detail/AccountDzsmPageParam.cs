/*
 * Parameters for the explanation page: BId picks the Bas_Btype row, FullName and BillNumberId feed
 * the page context, and Explain carries the edited text back to UpdateDz.
 */
using System;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Arap.ArApAccountPayable.Detail
{
    [Serializable]
    public class AccountDzsmPageParam : PageBaseParams
    {
        /// <summary>
        /// 往来单位bid
        /// </summary>
        public string BId { get; set; }
        /// <summary>
        /// 单位名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 往来单位时的运算单据主键
        /// </summary>
        public long BillNumberId { get; set; }

        public string Explain { get; set; }


        /// <summary>
        /// Filled from SessionManager.EID when the object is constructed.
        /// </summary>
        public int OperatorId { get; set; } = SessionManager.EID;
        
    }
}
