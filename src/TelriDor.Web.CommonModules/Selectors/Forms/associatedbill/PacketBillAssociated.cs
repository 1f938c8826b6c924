/*
 * Fee bill associated-bills page. It resets three lower sections, for shared fee, credence and
 * shared bill, to hidden with no data source before base initialization.
 */
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.PageParam.Selectors;

namespace TelriDor.Web.CommonModules.Selectors.Forms.associatedbill
{
    /// <summary>
    /// 费用单关联单据
    /// </summary>
    public class PacketBillAssociated : SelectBillBase<SelectQueryBillPageParam>
    {
        public override void Initialize()
        {
            InitView();
            base.Initialize();
        }

        public void InitView()
        {
            base.Context["Down36"] = false;
            base.Context["DownInSharedFeeDataSource"] = null;
            base.Context["Down159"] = false;
            base.Context["DownCredenceDataSource"] = null;
            base.Context["Down205"] = false;
            base.Context["DownInSharedBillDataSource"] = null;
        }
    }
}
