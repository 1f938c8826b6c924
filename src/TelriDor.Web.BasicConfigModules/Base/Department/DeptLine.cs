/*
 * Serves the department line view. Initialize puts the user's department permissions, the
 * show-path option and a line data source into page context. The web methods delete selected
 * departments, run the add/copy category limit check through a stored procedure, and return the
 * highest user code under a parent.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.BasicConfigModules.Base.Department.DataSources;
using TelriDor.Web.BasicConfigModules.Base.Department.PageRefrences;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Config;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.Department
{
    [AuthorityProvider(typeof(DepartmentLimitValidator), DepartmentPagePowerItem.SeePage)]
    [NeedLogin]
    public class DeptLine : DepartmentPage<DepartmentLinePageParams>
    {
        /// <summary>
        /// 页面初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            //权限
            Context["isAdd"] = LimitSetting.LIMIT_DEPARTMENT_BASE_ADD;
            Context["isModify"] = LimitSetting.LIMIT_DEPARTMENT_BASE_MODIFY;
            Context["isDelete"] = LimitSetting.LIMIT_DEPARTMENT_BASE_DELETE;
            Context["isPrint"] = LimitSetting.LIMIT_DEPARTMENT_BASE_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_DEPARTMENT_BASE_EXPORT;

            Context["showpath"] = this.pageParams.ShowPath;

            //数据源
            Context["list"] = new DeparmentLinePageDataSourceProvider(this.pageParams);

        }

        /// <summary>
        /// The base result is discarded, so the config id is always "DeptLine_0" whatever the
        /// entity holds.
        /// </summary>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            string id = base.InitConfigId(entity);
            id = "DeptLine";
            return string.Format("{0}_{1}", id, 0);
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="list">部门数组</param>
        /// <returns>返回删除结果</returns>
        [WebMethod]
        public List<HashObject> DeleteAll(HashObjectList list)
        {
            // Deletion is handled entirely by DepartmentAppService, and its result list is
            // returned unchanged.
            return DepartmentAppService.DeleteAll(list);
        }

        /// <summary>
        /// 注册之前检测
        /// </summary>
        /// <param name="parid"></param>
        /// <param name="typeName"></param>
        /// <param name="type"></param>
        [WebMethod]
        public void CheckLimitAddCopyCategory(string parid, string typeName, int type)
        {
            // No exception is caught here, so a failure raised by the procedure reaches the caller
            // as an error rather than as a message.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var pm = new SqlDbParameters();
                pm.Add("@parid", parid);
                pm.Add("@baseType", typeName);
                pm.Add("@Type", type);
                // The current session's operator id is passed alongside the category arguments.
                pm.Add("@OperatorID", SessionManager.EID);

                dbContext.ExecuteNonQueryProcedure("Web_CheckLimitAddCopyCategory", pm);
            }
        }

        [WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
            // Picks the highest UserCode among the parent's direct children by the column's
            // descending sort. A parent with no children yields null, which is returned as an
            // empty string.
            string sql = "select top 1 UserCode from Bas_Department where ParId=@partypeId order by UserCode desc";
            var pm = new SqlDbParameters();
            pm.Add("@partypeId", partypeId);
            string usercode = "";
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                usercode = dbContext.ExecuteScalar<string>(sql, pm);
            }
            if (usercode != null)
            {
                return usercode;
            }
            return "";
        }

    }
}
