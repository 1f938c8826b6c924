/*
 * Shows the areas under one parent. Initialize puts the LimitSetting flags into the context,
 * together with an AreaLinePagerDataSource built from the parent, user code, full name, deleted
 * filter and ShowPath parameters. DeleteAll passes the posted list to AreaAppService. InitConfigId
 * fixes the grid's config id. GetMaxUsercode returns the greatest user code among the children of
 * a parent.
 */
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.Area.DataSources;
using TelriDor.Web.BasicConfigModules.Base.Area.PageRefrences;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.DataValidate.Bases;
using TelriDor.Web.FrameWorks;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.Area
{
    [NeedLogin]
    [AuthorityProvider(typeof(AreaLimitValidator), AreaPagePowerItem.SeePage)]
    public class AreaLine : AreaPage<AreaLinePageParams>
    {
        protected IDependencyProvider Dependecies
        {
            get { return BasicConfigModuleDependencyProvider.Default; }
        }
        public override void Initialize()
        {
            base.Initialize();
            // The flags are copied from LimitSetting as they are, with no per-user check in this
            // method.
            Context["isAdd"] = LimitSetting.LIMIT_AREA_BASE_ADD;
            Context["isModify"] = LimitSetting.LIMIT_AREA_BASE_MODIFY;
            Context["isDelete"] = LimitSetting.LIMIT_AREA_BASE_DELETE;
            Context["isPrint"] = LimitSetting.LIMIT_AREA_BASE_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_AREA_BASE_EXPORT;
            Context["showpath"] = pageParams.ShowPath;
            // The data source receives the query filters and
            // ConnectionUtils.GetSessionConnectionString.
            var area = new AreaLinePagerDataSource(new AreaLinePageQueryParams
            {
                ParID = pageParams.ParId,
                UserCode = pageParams.UserCode,
                FullName = pageParams.FullName,
                IfDeleted = pageParams.IsDeleted,
                ShowPath = pageParams.ShowPath
            }, ConnectionUtils.GetSessionConnectionString);

            Context["list"] = area;
        }

        [WebMethod]
        public List<HashObject> DeleteAll(HashObjectList list)
        {
            return AreaAppService.DeleteAll(list);
        }

        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            // The base result is replaced, so the id returned is always "AreaLine_0". The base
            // call still runs.
            string viewId = base.InitConfigId(entity);
            viewId = "AreaLine";
            return string.Format("{0}_0", viewId);
        }

        [WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
            // top 1 with descending order returns the greatest UserCode under the parent, by the
            // column's own ordering.
            string sql = "select top 1 UserCode from Bas_AreaType where ParId=@partypeId order by UserCode desc";
            SqlDbParameters paras = new SqlDbParameters();
            paras.Add("@partypeId", partypeId);
            string  maxUserCode = "";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                maxUserCode = db.ExecuteScalar<string>(sql,paras);
            }
            // A parent with no children makes the scalar null, and the method returns an empty
            // string instead.
            if (maxUserCode != null)
            {
                return maxUserCode;
            }
            return "";
        }
       


    }
}
