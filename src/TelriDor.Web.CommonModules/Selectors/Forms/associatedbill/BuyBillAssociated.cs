/*
 * Purchase bill associated-bills page. Before base initialization it resets each related bill
 * section to hidden with no data source, and it exposes the return-affects-completion setting to
 * the view.
 */
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Config;

namespace TelriDor.Web.CommonModules.Selectors.Forms.associatedbill
{
    /// <summary>
    /// 采购单关联单据
    /// </summary>
    public class BuyBillAssociated : SelectBillBase<SelectQueryBillPageParam>
    {
        public override void Initialize()
        {
            // Set before InitView and base.Initialize, so any later write to the same key replaces
            // this value.
            base.Context["BackAffectsCompleteStatus"] = UserConfigSetting.BackAffectsCompleteStatus;
            InitView();
            // Runs after InitView, so anything base.Initialize writes to these keys replaces the
            // defaults.
            base.Initialize();
        }

        public void InitView()
        {
            // Each pair ties an "Up" or "Down" plus bill type number key to a data source entry,
            // starting hidden and empty.
            base.Context["Up301"] = false;
            base.Context["UpBuyOrderDataSource"] = null;
            base.Context["Down6"] = false;
            base.Context["DownBuyBackDataSource"] = null;
            base.Context["Down66"] = false;
            base.Context["DownPaymentDataSource"] = null;
            base.Context["Down161"] = false;
            base.Context["DownBuyGoodsExchangeDataSource"] = null;
            base.Context["Down163"] = false;
            base.Context["DownBuyInVoiceDataSource"] = null;
            base.Context["Down36"] = false;
            base.Context["DownInSharedFeeDataSource"] = null;
            base.Context["Down159"] = false;
            base.Context["DownCredenceDataSource"] = null;
            base.Context["Down205"] = false;
            base.Context["DownInSharedBillDataSource"] = null;
            base.Context["Up185"] = false;
            base.Context["UpAskPriceDataSource"] = null;
            base.Context["Up204"] = false;
            base.Context["UpBuyRequestDataSource"] = null;
            base.Context["Up300"] = false;
            base.Context["UpSaleOrderDataSource"] = null;
            base.Context["Up108"] = false;
            base.Context["UpBuyQcDataSource"] = null;
        }
    }
}
