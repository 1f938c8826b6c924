/*
 * A login-gated report controller for product multi-unit information. Initialize copies the five
 * PTypeDdwDto filters into a HashObject, turning null into "". It stores the print, view and
 * export permissions in Context and builds the PTypeDdwLineDataSource that the page reads under
 * "PTypeDdwDataSource". GetPageInfo supplies a fixed page id and title, and InitConfigId supplies
 * a fixed config id.
 */
using System.Web;
using JalviTec.Standard;
using JalviTec.ORM;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BasicConfigModules.Base.PtypeDdw.DataSources;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.BasicConfigModules.Base.PtypeDdw.Dtos;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeDdw
{
    [NeedLogin]
    public class PtypeMulInfo : ReportBaseController<PTypeDdwDto>
    {
        #region 覆盖方法


        public override void Initialize()
        {
            base.Initialize();

            // Null filters become "" here; the data source later sends an empty name filter as
            // "0".
            IHashObject pagePars = new HashObject();
            pagePars["Pfullname"] = base.pageParams.Pfullname==null?"":base.pageParams.Pfullname;
            pagePars["Categoryfullname"] = base.pageParams.Categoryfullname == null ? "" : base.pageParams.Categoryfullname;
            pagePars["Ufullname"] = base.pageParams.Ufullname == null ? "" : base.pageParams.Ufullname;
            pagePars["pStop"] = base.pageParams.pStop==null?"":base.pageParams.pStop;
            pagePars["UIsUse"] = base.pageParams.UIsUse == null ? "" : base.pageParams.UIsUse;
            Context["isPrint"] = LimitSetting.LIMIT_PTYPE_MULUNITINFO_PRINT; 
            Context["view"] = LimitSetting.LIMIT_PTYPE_BASE_VIEW; 
            Context["isExport"] = LimitSetting.LIMIT_PTYPE_MULUNITINFO_EXPORT;//导出权限
             

            this.Context["PTypeDdwDataSource"] = new PTypeDdwLineDataSource(pagePars, ConnectionUtils.GetSessionConnectionString);
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_PTYPE_MULUNITINFO",
                PageTitle = "商品多单位信息"
            };
        }

        public override string InitConfigId(Galbenia.Web.Script.UI.ConfigIdCreatorEntity entity)
        {
            var hash = base.InitConfigId(entity);
            // The base id is overwritten, so the result is always "PtypeMulInfo_0".
            hash = "PtypeMulInfo";
            return string.Format("{0}_0", hash);
        }
        #endregion
    }
}
