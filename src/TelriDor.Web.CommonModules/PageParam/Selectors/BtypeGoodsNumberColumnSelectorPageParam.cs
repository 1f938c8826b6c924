/*
 * Carries the choices for picking a goods number for a product on a bill. The constructor seeds
 * the operator from SessionManager.EID and IsGoodsOrder from UserConfigSetting.IfUseGoodsNumber,
 * and callers set the rest.
 */
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    [Serializable]
    public class BtypeGoodsNumberColumnSelectorPageParam : PageBaseParams
    {
        public BtypeGoodsNumberColumnSelectorPageParam()
        {
            // Read once when the object is built, so a later session change does not reach an
            // existing instance.
            OperatorId = SessionManager.EID;
            IsGoodsOrder = UserConfigSetting.IfUseGoodsNumber;
        }

        public int OperatorId { get; set; }
        public string Filter { get; set; }
        public int DealBID { get; set; }
        public string DealBName { get; set; }
        public int PID { get; set; }
        public string PFullName { get; set; }
        /// <summary>
        /// This is the BillType enum here, whereas several sibling parameter classes carry the bill
        /// type as a plain int.
        /// </summary>
        public BillType BillType { get; set; }
        public bool IsGoodsOrder { get; set; }

        /// <summary>
        /// 是否选择批次
        /// </summary>
        public string IsSelectGoodsNumber { get; set; }
        public int ItemId { get; set; }
        public int IsCombined { get; set; }
        public int SID { get; set; }
        public string GoodsNumber { get; set; }
        public bool PassedAudit { get; set; }
        public int IsAll { get; set; }
        public bool IsMult { get; set; }
        /// <summary>
        /// 单据保存需要的换算率
        /// </summary>
        public decimal UnitRate { get; set; } = decimal.One;
        public int MUID { get; set; }
        public bool IsEntryCode { get; set; }
        public int InputQty { get; set; }
    }
}
