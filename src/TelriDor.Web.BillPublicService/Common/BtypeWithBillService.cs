/*
 * Checks that a bill's trading unit and settlement unit match, unless third-party settlement is
 * enabled. Initialize must supply a configuration before CheckBIDEqDealBID is called.
 */
using TelriDor.Web.Caches;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.BillPublicService.Common {
    /// <summary>
    /// 验证往来单位与结算单位的合法性
    /// </summary>
    public class BtypeWithBillService {
        private BtypeWithBillServiceConfiguration configuraction;

        public BtypeWithBillService() {
        }

        public void Initialize(BtypeWithBillServiceConfiguration configuraction) {
            this.configuraction = configuraction;
        }

        /// <summary>
        /// Throws FatalException if Initialize was never called or was given null.
        /// </summary>
        private BtypeWithBillServiceConfiguration get_Configuraction {
            get {
                if (configuraction == null) {
                    throw new FatalException("BtypeWithBillService缺少必要的参数配置");
                }
                return configuraction;
            }
        }

        /// <summary>
        /// 检查dealbid和bid是否一致
        /// </summary>
        /// <param name="dealbid">往来单位</param>
        /// <param name="bid">结算单位</param>
        public ResultInfo CheckBIDEqDealBID(int dealbid, int bid) {
            var result = new ResultInfo();
            result.Success("");
            // With third-party settlement on, any pair passes. With it off, dealbid 5 and bid 8
            // fail, while 5 and 5 pass.
            if (!get_Configuraction.UsedThirdPartyPay) {
                if (dealbid != bid) {
                    result.Error("未启用三方结算的情况下,往来单位与结算单位不一致，请确认后重试!");
                    return result;
                }
            }

            return result;
        }
    }
}
