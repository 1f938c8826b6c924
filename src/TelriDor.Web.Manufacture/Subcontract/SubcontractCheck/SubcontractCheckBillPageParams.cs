/*
 * Carries the extra page state for the subcontract stock-check bill page on top of
 * BillPageBaseParams. This covers the carry-forward flag, the serial-number check mode and a type
 * value tied to saving after a QR scan.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;


using TelriDor.Web.Models;
using TelriDor.Web.CommonModules.Selectors;


namespace TelriDor.Web.Manufacture.Subcontract.SubcontractCheck
{
    public class SubcontractCheckBillPageParams : BillPageBaseParams
    {
        /// <summary>
        /// 是否结转
        /// </summary>
        public bool IsDone { get; set; }

        /// <summary>
        /// 序列号清点
        /// </summary>
        public int IfSerialCheck { get; set; }

        /// <summary>
        /// 二维码扫描保存开始
        /// </summary>
        public int type { get; set; }
       
    }
}
