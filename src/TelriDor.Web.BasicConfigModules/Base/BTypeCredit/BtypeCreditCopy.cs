/*
 * Serves a login-only page for copying customer credit limits. Initialize hands the page's
 * parameters to a pager data source stored in Context under "dataSource". The CopyCredit web
 * method passes the posted DTO to the shared helper.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.BasicConfigModules.Base.BTypeCredit.Dtos;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.BasicConfigModules.Base.BTypeCredit.PageActions;
using TelriDor.Web.BasicConfigModules.Base.BTypeCredit.Service;
using TelriDor.DbConnection;
using Galbenia;
using TelriDor.Web.FrameWorks;
using Galbenia.Dependency;

namespace TelriDor.Web.BasicConfigModules.Base.BTypeCredit
{
    /// <summary>
    /// 客户额度复制
    /// </summary>
    [NeedLogin]
    public class BtypeCreditCopy : ParamsPagerController<BTypeCreditCopyDto>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The data source is built from the same pageParams instance the page holds.
            Context["dataSource"] = new BTypeCreditCopyPagerDataSource(pageParams);
        }
        /// <summary>
        /// True only when the copy procedure returns 0.
        /// </summary>
        [WebMethod]
        public bool CopyCredit(BTypeCreditCopyDto dto)
        {
            // The helper's result is returned unchanged.
            return BTypeCreditHelper.CopyCredit(dto);
        }
    }
}
