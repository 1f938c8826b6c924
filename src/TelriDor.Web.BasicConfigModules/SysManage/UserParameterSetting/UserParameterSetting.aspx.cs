/*
 * Runs the user parameter settings page. Initialize fills the page context with the title, the
 * current plan choice, the pager source for the grid and the bill type. Two web methods persist
 * changes: SaveUserParamSettingPlan stores which plan is active, and SaveData sends the edited
 * grid rows as one table to a stored procedure.
 */
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.IO;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.CustomDesign;
using TelriDor.Web.BasicConfigModules.SysManage.UserParameterSetting.Dtos;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserParameterSetting
{
    public class UserParameterSetting : ParamsPagerController<UserParamSettingPageParams>
    {

        public override void Initialize()
        {
            base.Initialize();
            InitContext();
        }

        public void InitContext()
        {
            // Otype 1 titles the page as the system parameter view; through the same parameters it
            // also makes the pager source query the system plan.
            this.Context["title"] = this.pageParams.Otype == 1 ? "系统参数查看" : "用户参数设置";
            this.Context["label"] = "单据类型：";
            this.Context["selectIndex"] = CustomDesignHelper.GetUserParamSettingPlan();
            // The source holds this same pageParams object, so the PropertyName it writes during a
            // query lands on the controller's parameters.
            this.Context["dataSource"] = new UserParameterSettingPagerSource(this.pageParams);

            this.Context["billtype"] = this.pageParams.BillType.ToString();
        }

        [WebMethod]
        public bool SaveUserParamSettingPlan(int otype)
        {
            // Only updates the existing IfUserParamSetting row; if that row is absent nothing is
            // inserted and the method returns false.
            string sql = "update sys_userconfig set value=@value where  ConfigName=@name";
            using (var session = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parms = new SqlDbParameters();
                parms.Add("@name", "IfUserParamSetting");
                parms.Add("@value", otype);
                return session.Execute(sql, parms) > 0;
            }
        }

        [WebMethod]
        public bool SaveData(List<UpdateUserParamSettingDto> dtos)
        {
            // These column names and types form the table passed as @updateData, with one row per
            // posted DTO.
            DataTable dt = new DataTable();
            dt.Columns.Add("ConfigModuleID", typeof(string));
            dt.Columns.Add("ColumnID", typeof(int));
            dt.Columns.Add("IsDisplay", typeof(bool));
            dt.Columns.Add("IsMustInput", typeof(bool));
            dt.Columns.Add("IsModifiable", typeof(bool));
            dt.Columns.Add("IsSummary", typeof(bool));
            dt.Columns.Add("IsMemory", typeof(bool));
            dt.Columns.Add("Expression", typeof(string));
            dt.Columns.Add("ShowOrder", typeof(int));
            dt.Columns.Add("Width", typeof(int));
            dt.Columns.Add("DisplayName", typeof(string));
            // A null list throws here before any database work; an empty list sends a table with
            // no rows.
            foreach (var dto in dtos)
            {
                DataRow row = dt.NewRow();
                row["ConfigModuleID"] = dto.ConfigModuleID;
                row["ColumnID"] = dto.ColumnID;
                row["IsMustInput"] = dto.IsMustInput;
                row["IsModifiable"] = dto.IsModifiable;
                row["IsSummary"] = dto.IsSummary;
                row["IsMemory"] = dto.IsMemory;
                row["Expression"] = dto.Expression ?? string.Empty;
                row["Width"] = dto.Width;
                row["IsDisplay"] = dto.IsDisplay;
                row["ShowOrder"] = dto.ShowOrder;
                row["DisplayName"] = dto.DisplayName;
                dt.Rows.Add(row);
            }
            using (var session = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parms = new SqlDbParameters();
                parms.Add("@updateData", dt);
                // Success means the procedure's return value is positive; the procedure decides
                // what it returns.
                return session.ExecuteReturnValueProcedure("Gp_Update_SysUserPlanSetting", parms) > 0;
            }
        }

    }

}
