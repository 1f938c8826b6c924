/*
 * Sales bill associated-bills page. It resets its upper and lower related sections to hidden
 * before base initialization, then sets a flag telling the view whether the current bill is an
 * allot bill.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Models;
using TelriDor.Web.CommonModules.PageParam.Selectors;

namespace TelriDor.Web.CommonModules.Selectors.Forms.associatedbill
{
    /// <summary>
    /// 销售单关联单据
    /// </summary>
    public class SaleBillAssociated : SelectBillBase<SelectQueryBillPageParam>
    {
        public override void Initialize()
        {
            InitView();
            base.Initialize();
            // Set after base.Initialize so this value is final; it is true only when the page's
            // bill type equals ALLOT_VCHTYPE.
            base.Context["allotbillshow"] = base.pageParams.BillType == BillType.ALLOT_VCHTYPE ? true : false;
        }

        public void InitView()
        {
            // Each "Up" or "Down" plus bill type number key is paired with a data source entry,
            // and base.Initialize can replace these defaults.
            base.Context["Up300"] = false;
            base.Context["UpSaleOrderDataSource"] = null;
            base.Context["Down4"] = false;
            base.Context["DownGatheringDataSource"] = null;
            base.Context["Down45"] = false;
            base.Context["DownSaleBackDataSource"] = null;
            base.Context["Down160"] = false;
            base.Context["DownSaleGoodsExchangeDataSource"] = null;
            base.Context["Down162"] = false;
            base.Context["DownSaleInVoiceDataSource"] = null;
            base.Context["Down36"] = false;
            base.Context["DownInSharedFeeDataSource"] = null;
            base.Context["Down128"] = false;
            base.Context["DownAddebtDataSource"] = null;
            base.Context["Down206"] = false;
            base.Context["DownOUTSharedBillDataSource"] = null;
            base.Context["Down116"] = false;            
            base.Context["DownAddGatyerDataSource"] = null;
            base.Context["Down66"] = false;
            base.Context["DownPaymentDataSource"] = null;
            base.Context["Up184"] = false;
            base.Context["UpPriceResponseDataSource"] = null;
        }
    }
}
