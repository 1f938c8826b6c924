/*
 * Branch line list page. Initialize sets the delete, modify and view permission flags in Context
 * to true. It also stores a StypeLinePagerDataSource built from the page's parent code, user code,
 * full name and deleted filter.
 */
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.BasicConfigModules.Base.Stype.PageRefrences;
using TelriDor.Web.BasicConfigModules.Base.Stype.DataSources;
using Galbenia.Web.Ajax;
using TelriDor.Web.DataValidate.Bases;
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using TelriDor.Web.BasicConfigModules.Application.Dto.Stype;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.Base.Stype
{
    /// <summary>
    /// 分支机构列表UI
    /// </summary>
    [NeedLogin()]
    public class StypeLine : StypePage<StypeLinePageAction, StypeLinePageParams>
    {
        /// <inheritdoc/>
        public override void Initialize()
        {
            base.Initialize();
            Context["PermitedToDelete"] = true;
            Context["PermitedToModify"] = true;
            Context["PermitedToView"] = true;

            // The data source itself replaces a null ParId with "00000" and a null UserCode with
            // "", so the page passes both as received. IsDeleted maps to the data source's
            // IfDeleted.
            Context["Stypes"] = new StypeLinePagerDataSource(new StypeLinePageQueryParams()
            {
                ParID=pageParams.ParId,
                UserCode=pageParams.UserCode,
                FullName=pageParams.FullName,
                IfDeleted=pageParams.IsDeleted,
            },
            ConnectionUtils.GetSessionConnectionString);
       }

        protected IDependencyProvider Dependecies = BasicConfigModuleDependencyProvider.Default;
    }
}
