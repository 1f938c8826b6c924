/*
 * Product information settings page. Initialize puts the current product configuration, mapped by
 * SysProductInfoService, into the page context, and each AJAX method hands its action straight to
 * that service. doSave and doRestore cover the text fields. The logo methods upload, restore to
 * default or delete the login logo and the main logo; the two delete actions share DoDeleteLogo
 * and differ only in the SysProductLogo value they pass.
 */
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using TelriDor.Web.OpManage.SystemRelated.EditProductInfo.Dto;
using TelriDor.Web.OpManage.SystemRelated.EditProductInfo.Service;
using Galbenia.Web.Script;

namespace TelriDor.Web.OpManage.SystemRelated.EditProductInfo
{
    public class EditProductInfo : Page
    {
        public SysProductInfoService service { get; }
        public EditProductInfo()
        {
            service = Resolve<SysProductInfoService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            Context["sysProductInfo"] = service.GetData();
        }

        /// <summary>
        /// 保存
        /// </summary>
        [WebMethod()]
        public TelriDor.ResultOutput doSave(SysProductInfoRequest data)
        {
            return service.DoSave(data);
        }

        /// <summary>
        /// 还原
        /// </summary>
        [WebMethod()]
        public TelriDor.ResultOutput doRestore()
        {
            return service.DoRestore();
        }

        /// <summary>
        /// 保存登录LOGO
        /// </summary>
        [WebMethod()]
        public TelriDor.ResultInfo doLoginLogoSave(LogoImgDto data) {

            // The service returns a ResultOutput, which is handed back as the declared ResultInfo.
            return service.DoLoginLogoSave(data);
        }

        /// <summary>
        /// 登录LOGO还原默认
        /// </summary>
        [WebMethod()]
        public TelriDor.ResultInfo doLoginLogoRestore() {
            return service.DoLoginLogoRestore();
        }


        /// <summary>
        /// 登录LOGO删除
        /// </summary>
        [WebMethod()]
        public TelriDor.ResultInfo doLoginLogoDelete()
        {
            // Deleting goes through DoDeleteLogo, not DoLoginLogoRestore, which sets the cleared
            // path with a different flag.
            return service.DoDeleteLogo(SysProductLogo.LoginLogo);
        }


        /// <summary>
        /// 保存图标
        /// </summary>
        [WebMethod()]
        public TelriDor.ResultInfo doMainLogoSave(LogoImgDto data) {

            return service.DoMainLogoSave(data);
        }

        /// <summary>
        /// 图标还原默认
        /// </summary>
        [WebMethod()]
        public TelriDor.ResultInfo doMainLogoRestore() {
            return service.DoMainLogoRestore();
        }

        /// <summary>
        /// 图标删除
        /// </summary>
        [WebMethod()]
        public TelriDor.ResultInfo doMainLogoDelete() {
            return service.DoDeleteLogo(SysProductLogo.MainLogo);
        }

    }
}
