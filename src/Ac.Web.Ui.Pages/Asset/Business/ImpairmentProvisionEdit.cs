/*
 * Backs the asset impairment provision edit page: Initialize fills the page context with a bill
 * model, and the web methods serve default data, asset lookups and saving. For a new bill the
 * model comes from GetAddBindData, and for a read-only view it is loaded through
 * IImpairmentProvisionEditService by pageParams.Id. Save goes through that same service and, on
 * success, hands back fresh defaults from GetAddBindData.
 */
using Ac.Business.Core.Extension;
using Ac.IBusiness.Asset.Basic;
using Ac.IBusiness.Asset.Business;
using Ac.Model.Asset;
using Ac.Model.QueryParams;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System;
using Tallenex.Model.Asset;

namespace Ac.Web.Ui.Pages.Asset.Business
{
    /// <summary>
    /// 资产减值准备
    /// </summary>
    public class ImpairmentProvisionEdit : PageController<InfoEditParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            PageBinding();
        }

        private void PageBinding()
        {
            Ac_Bill_Asset_Impairment_Provision_Dto model = new Ac_Bill_Asset_Impairment_Provision_Dto();

            // Any other operation type leaves the newly constructed empty DTO in place.
            if (pageParams.OperationType == Ac.Model.Enum.OperationType.NewAdd)
            {
                model = GetAddBindData().data;
            }
            else if (pageParams.OperationType == Ac.Model.Enum.OperationType.ReadOnly)
            {
                IImpairmentProvisionEditService service = IocManager.Resolve<IImpairmentProvisionEditService>();
                model = service.Get(pageParams.Id);
            }

            Context["obj"] = model;
            Context["voucherId"] = model.VoucherId;
            // The voucher link is shown only when the bill carries a positive voucher id.
            Context["showVoucher"] = model.VoucherId > 0;
            // 新增 草稿新增单据时放开
            Context["Limit_Save"] = UserPermission.Limit_AssetImpairmentProvision_Add && pageParams.Id == 0;
        }

        /// <summary>
        /// 获取新增默认带出的数据
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public ObjResult<Ac_Bill_Asset_Impairment_Provision_Dto> GetAddBindData()
        {
            Ac_Bill_Asset_Impairment_Provision_Dto model = new Ac_Bill_Asset_Impairment_Provision_Dto();
            var login = LoginUserInfo.GetUserInfo();
            model.ImpairmentDate = DateExtension.CurrentDate;
            // 超级用户不赋值
            if (login.UserID != 2)
            {
                // Every user except id 2 becomes the default impairment person, and a null full
                // name is stored as an empty string.
                model.ImpairmentEid = login.UserID;
                model.ImpairmentEFullName = login.FullName ?? string.Empty;
            }

            return new ObjResult<Ac_Bill_Asset_Impairment_Provision_Dto>(model);
        }

        /// <summary>
        /// 获取资产信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [WebMethod]
        public ObjResult<Ac_Bas_Asset_Index_Dto> GetAssetInfo(long id)
        {
            Ac_Bas_Asset_Index_Dto model = DbManger.GetModelById<Ac_Bas_Asset_Index_Db>(id).Mapping<Ac_Bas_Asset_Index_Dto>();
            // Fills ImpairmentAFullName from ImpairmentAid, using the BasType.Atype lookup.
            model.SetFullName(p => p.ImpairmentAid, p => p.ImpairmentAFullName, BasType.Atype);
            return new ObjResult<Ac_Bas_Asset_Index_Dto>(model);
        }

        /// <summary>
        /// 保存
        /// </summary>
        [WebMethod]
        public ObjResult<Ac_Bill_Asset_Impairment_Provision_Dto> Save(Ac_Bill_Asset_Impairment_Provision_Dto par)
        {
            // The add permission is checked again here, independently of the page's Limit_Save
            // flag.
            if (!UserPermission.Limit_AssetImpairmentProvision_Add)
            {
                return new ObjResult<Ac_Bill_Asset_Impairment_Provision_Dto>("您没有新增权限！");
            }
            IImpairmentProvisionEditService service = IocManager.Resolve<IImpairmentProvisionEditService>();
            var result = service.Save(par);
            // On success the caller gets new-bill defaults rather than the saved bill; on failure
            // it gets the service's message.
            if (result.data)
            {
                return GetAddBindData();
            }
            else
            {
                return new ObjResult<Ac_Bill_Asset_Impairment_Provision_Dto>(result.message);
            }
        }
    }
}
