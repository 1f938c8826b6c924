/*
 * Sets up the impairment provision list with permissions, a default date range and the grid
 * source. CreateVoucher asks the service to create a voucher for one bill chosen by id.
 */
using Ac.IBusiness.Asset.Business;
using Ac.Model.Asset;
using Ac.Model.Enum.Report;
using Ac.Web.Core;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

namespace Ac.Web.Ui.Pages.Asset.Business
{
    public class ImpairmentProvisionList : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context.SetQuerySchemeDataSource(QuerySchemeType.ImpairmentProvisionList);

            Context["Limit_AssetImpairmentProvision_Query"] = UserPermission.Limit_AssetImpairmentProvision_Query;
            Context["Limit_AssetImpairmentProvision_Add"] = UserPermission.Limit_AssetImpairmentProvision_Add;
            Context["Limit_AssetImpairmentProvision_Print"] = UserPermission.Limit_AssetImpairmentProvision_Print;
            Context["Limit_AssetImpairmentProvision_Export"] = UserPermission.Limit_AssetImpairmentProvision_Export;

            // The default filter covers the whole current month, from its first to its last day.
            Context["ImpairmentDateStart"] = DateExtension.StartMonth.Format("yyyy-MM-dd");
            Context["ImpairmentDateEnd"] = DateExtension.EndMonth.Format("yyyy-MM-dd");
            Context["GridDataSource"] = new ImpairmentProvisionListDataSource(null);
        }

        /// <summary>
        /// 生成凭证
        /// </summary>
        [WebMethod]
        public ObjResult<bool> CreateVoucher(long id)
        {
            var service = IocManager.Resolve<IImpairmentProvisionEditService>();
            // Only Id and CreateVoucherType are set on the DTO; the service receives
            // CreateVoucherType 2, and its result is returned unchanged.
            return service.VoucherCreate(new Ac_Bill_Asset_Impairment_Provision_Dto() 
            {
                Id = id,
                CreateVoucherType = 2,
            });
        }
    }
}
