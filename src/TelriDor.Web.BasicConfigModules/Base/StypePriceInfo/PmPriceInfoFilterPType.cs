/*
 * Page controller for the product-filter view of the Stype price list. It only seeds the page
 * context, and the NeedLogin attribute marks the page as requiring login.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.Core;
using TelriDor.Web.DataValidate;
using Galbenia.Web.Script;
using TelriDor.Web.Core.GalbeniaImplementaction;
using TelriDor.Web.CoreModules.Application;
using Galbenia.Language;
using TelriDor.DbConnection;
using JalviTec.ORM;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.OpManage;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using TelriDor.Web.BasicConfigModules.Base.Stype.PageActions;
using TelriDor.Web.BasicConfigModules.Application.Dto.Stype;
using Newtonsoft.Json;

namespace TelriDor.Web.BasicConfigModules.Base.StypePriceInfo
{
    /// <summary>
    /// 筛选业务商品价格类表页面控制器
    /// </summary>
    [NeedLogin]
    public class PmPriceInfoFilterPType : PageController
    {
        /// <summary>
        /// Calls the base initializer first, then writes a fixed title and the
        /// UserInfoSetting.PublicManPty value under the mptypeid key for the page to read.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            Context["title"] = "商品";
            Context["mptypeid"] = UserInfoSetting.PublicManPty;
        }
    }
}
