/*
 * Page parameters for the subcontract material bill, adding a flag for whether the bill is
 * generated from a subcontract task.
 */
using TelriDor.Web.Models;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractMaterial
{
    public class SubcontractMaterialBillPageParams : BillPageBaseParams
    {
        /// <summary>
        /// 加标志位，是否从委外任务书生成
        /// </summary>
        public bool IsSubcontractTaskGenBill { get; set; }
    }//SubcontractMaterialBillPageParams
}
