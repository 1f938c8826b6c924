/*
 * Builds the view data for the work group listing pages and serves their tree and delete calls.
 * WorkGroupLine and WorkGroupList each run the base initialization first. They then put into
 * Context a WorkGroupDataProvider built from the page parameters, along with the current
 * permission settings, for the page template. WorkGroupList also adds a tree of work groups under
 * the requested parent, and its TreeView and Delete web methods answer later client requests.
 * WorkGroupLimitValidator maps a requested power limit onto the matching permission setting.
 */
using Galbenia.Web.Script.UI;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Manufacture.Core.Domain.Base.WorkGroup;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using System;
using Galbenia.Web.Ajax;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.Base.WorkGroup
{
    public class WorkGroupQuery : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }

    public class WorkGroupLimitValidator : ILimitValidator, ITransientDependency
    {
        public bool Invoke(ILimitData data)
        {
            // Only the three listed limits map to their settings; any other limit value is allowed
            // by returning true.
            WorkGroupPowerLimit item = (WorkGroupPowerLimit)data.LimitEnum;
            if (item == WorkGroupPowerLimit.SeePage) return LimitSetting.LIMIT_WORKGROUP_BASE_VIEW;
            if (item == WorkGroupPowerLimit.Modify) return LimitSetting.LIMIT_WORKGROUP_BASE_MODIFY;
            if (item == WorkGroupPowerLimit.Add) return LimitSetting.LIMIT_WORKGROUP_BASE_ADD;
            return true;
        }
    }

    public class WorkGroupLine : WorkGroupPage<WorkGroupPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            var dataProvider = new WorkGroupDataProvider(pageParams);
            Context["WorkGroupList"] = dataProvider;
            // The title depends on the isline flag and the stop-data toggle label on whether
            // Deleted is 0, so the same template serves both views.
            Context["title"] = pageParams.isline ? "工作组线性表" : "工作组信息查询";
            Context["ShowStopTitle"] = pageParams.Deleted == 0 ? "显示停用资料" : "不显示停用资料";
            Context["isModify"] = LimitSetting.LIMIT_WORKGROUP_BASE_MODIFY;
            Context["isDelete"] = LimitSetting.LIMIT_WORKGROUP_BASE_DELETE;
            Context["isPrint"] = LimitSetting.LIMIT_WORKGROUP_BASE_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_WORKGROUP_BASE_EXPORT;
            Context["isImport"] = LimitSetting.LIMIT_WORKGROUP_BASE_IMPORT;
            Context["isStop"] = LimitSetting.LIMIT_WORKGROUP_BASE_STOP;
            Context["isAdd"] = LimitSetting.LIMIT_WORKGROUP_BASE_ADD;
            Context["ShowPath"] = pageParams.ShowPath;
        }
    }

    public class WorkGroupList : WorkGroupPage<WorkGroupPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["isAdd"] = LimitSetting.LIMIT_WORKGROUP_BASE_ADD;
            Context["isModify"] = LimitSetting.LIMIT_WORKGROUP_BASE_MODIFY;
            Context["isClassify"] = LimitSetting.LIMIT_WORKGROUP_BASE_ADDLOWERLIMIT;
            Context["isStop"] = LimitSetting.LIMIT_WORKGROUP_BASE_STOP;
            Context["isDelete"] = LimitSetting.LIMIT_WORKGROUP_BASE_DELETE;
            Context["isPrint"] = LimitSetting.LIMIT_WORKGROUP_BASE_PRINT;
            Context["isImport"] = LimitSetting.LIMIT_WORKGROUP_BASE_IMPORT;
            Context["isExport"] = LimitSetting.LIMIT_WORKGROUP_BASE_EXPORT;
            var dataProvider = new WorkGroupDataProvider(pageParams);
            Context["dataSourceA"] = dataProvider;
            // This tree is rooted at the requested ParID, while the TreeView web method always
            // reloads from 00000.
            Context["tre1"] = GetTree(pageParams.ParID);
        }

        [WebMethod]
        public object TreeView()
        {
            return Galbenia.Web.Script.UI.TreeView.GetNodeScriptData(GetTree("00000"));
        }

        public DbTreeDataSource GetTree(string parId)
        {
            // Loads rows of bas_workgroup under parId and wraps them for the tree control with the
            // column names fullname, typeid and parid and the value root.
            var list = BaseUtils.GetTreeViewData(parId, "bas_workgroup");
            return new DbTreeDataSource(list, "fullname", "typeid", "parid", "root");
        }

        [WebMethod]
        public string Delete(string typeid)
        {
            try
            {
                Service.DeleteWorkGroup(typeid);
                // An empty string means success; on failure the exception message is returned
                // instead of thrown, so the caller tells the cases apart by checking for an empty
                // result.
                return "";
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }
    }

}
