/*
 * Holds the flag that lets BtypeWithBillService accept a settlement unit that differs from the
 * trading unit.
 */
namespace TelriDor.Web.BillPublicService.Common {
    public class BtypeWithBillServiceConfiguration {
        public BtypeWithBillServiceConfiguration(bool usedThirdPartyPay) {
            UsedThirdPartyPay = usedThirdPartyPay;
        }
        /// <summary>
        /// 是否启用三方付款
        /// </summary>
        public bool UsedThirdPartyPay { get; set; }
    }
}
