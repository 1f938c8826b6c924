/*
 * Purchase invoice associated-bills page. It resets the upper purchase, exchange, return and
 * subcontract sections to hidden with no data source before base initialization runs.
 */
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.PageParam.Selectors;

namespace TelriDor.Web.CommonModules.Selectors.Forms.associatedbill
{
    /// <summary>
    /// 采购发票关联单据
    /// </summary>
    public class BuyInvoiceAssociated : SelectBillBase<SelectQueryBillPageParam>
    {
        public override void Initialize()
        {
            InitView();
            base.Initialize();
        }

        public void InitView()
        {
            // These defaults are written first, so any value base.Initialize writes for the same
            // key replaces them.
            base.Context["Up34"] = false;
            base.Context["UpBuyDataSource"] = null;
            base.Context["Up161"] = false;
            base.Context["UpBuyGoodsExchangeDataSource"] = null;
            base.Context["Up6"] = false;
            base.Context["UpBuyBackDataSource"] = null;
            base.Context["Up804"] = false;
            base.Context["UpSubcontractReceiveDataSource"] = null;
            base.Context["Up805"] = false;
            base.Context["UpSubcontractBackDataSource"] = null;
        }
    }
}
