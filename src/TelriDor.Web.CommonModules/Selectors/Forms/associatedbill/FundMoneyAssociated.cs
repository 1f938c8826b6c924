/*
 * Fund transaction associated-bills page. It hides the upper sale and purchase sections and the
 * lower shared-bill and payment sections before base initialization.
 */
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.PageParam.Selectors;

namespace TelriDor.Web.CommonModules.Selectors.Forms.associatedbill
{
    /// <summary>
    /// 资金往来关联单据
    /// </summary>
    public class FundMoneyAssociated : SelectBillBase<SelectQueryBillPageParam>
    {
        public override void Initialize()
        {
            InitView();
            base.Initialize();
        }

        public void InitView()
        {
            // These defaults are written before base.Initialize, which can replace them.
            base.Context["Up11"] = false;
            base.Context["UpSaleDataSource"] = null;
            base.Context["Up34"] = false;
            base.Context["UpBuyDataSource"] = null;
            base.Context["Down205"] = false;
            base.Context["DownInSharedBillDataSource"] = null;
            base.Context["Down206"] = false;
            base.Context["DownOUTSharedBillDataSource"] = null;
            base.Context["Down66"] = false;
            base.Context["DownPaymentDataSource"] = null;
        }
    }
}
