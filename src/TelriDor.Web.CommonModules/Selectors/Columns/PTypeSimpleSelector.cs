/*
 * Sets up the simple product selector page. Initialize stores in Context a data provider built
 * from the session connection string and pageParams, some display flags and the user's
 * MangerPTypeID, and BindObj then adds an object holding the filter text.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Caches;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CommonModules.Selectors.Columns
{
    /// <summary>
    /// 简易版商品查询
    /// </summary>
    public class PtypeSimpleSelector : ParamsPagerController<PTypeSimpleSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            using (IocInstance.Resolve<IDbContextFactory>().Create())
            {
                Context["PtypeSimpleDataSource"] = new PTypeSimpleSelectorDataProvider(ConnectionUtils.GetSessionConnectionString, pageParams);
                Context["ifmult"] = pageParams.IfMult ? "True" : "False";
                // The header shows only for multi-select with a non-empty filter. ifmult above is
                // passed as the string "True" or "False", not as a bool.
                Context["isshowheader"] = !string.IsNullOrEmpty(pageParams.Filter) && pageParams.IfMult;
                //是否显示新建商品按钮
                Context["AddPtypeVisible"] = pageParams.AddPtypeVisible;
                Context["mPty"] = UserInfoSetting.PublicManPty;
                Context["IsT9Version"] = TelriDor.Web.Core.VersionInfo.IsS9Version();
                Context["MangerPTypeID"] = ReturnUserRange();
                BindObj(pageParams);
            }
        }
        /// <summary>
        /// Runs the same query as PTypeColumnSelector.ReturnUserRange: the current user's
        /// MangerPTypeID, with "00000" as the GetValue default.
        /// </summary>
        public string ReturnUserRange()
        {
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameter = new SqlDbParameters();
                parameter.Add("@eid", SessionManager.EID);
                return context
                    .SelectFirstRow(@"SELECT MangerPTypeID FROM dbo.Sys_Loginuser WHERE EID = @eid ", parameter)
                    .GetValue<string>("mangerptypeid", "00000");
            }
        }

        private void BindObj(PTypeSimpleSelectorPageParam pageParams)
        {
            IHashObject obj = new HashObject();
            obj["mPty"] = UserInfoSetting.PublicManPty;
            // The filter text is stored under the key named by pageParams.DataField, so with
            // DataField "fullname" the object holds mPty and fullname = Filter. A DataField of
            // "mPty" would overwrite the value set above.
            obj[pageParams.DataField] = pageParams.Filter;
            Context["obj"] = obj;
        }
    }
}
