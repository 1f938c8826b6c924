/*
 * Controller for the base-info column settings page. Initialize puts into the page context the
 * user's plan index from CustomDesignHelper, a pager data source built from the page parameters,
 * the module id and an input flag set to true. SaveData is a web method that turns the posted
 * setting DTOs into a DataTable whose columns match the DTO fields, one row per DTO. It then puts
 * that table into a parameter set under the name @updateData.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.CustomDesign;
using TelriDor.Web.BasicConfigModules.SysManage.BaseInfoUserParameterSetting.Dtos;
using TelriDor.Web.BasicConfigModules.SysManage.UserParameterSetting.Dtos;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.BasicConfigModules.SysManage.BaseInfoUserParameterSetting
{
    public class BaseInfoUserParameterSetting :
        ParamsPagerController
            <BaseInfoUserParamSettingPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["selectIndex"] = CustomDesignHelper.GetUserParamSettingPlan();
            Context["dataSource"] = new BaseInfoUserParameterSettingPagerSource(pageParams);
            Context["moduleId"] = pageParams.ConfigModuleId;
            Context["ifShowInput"] = true;
        }

        /// <summary>
        /// 保存
        /// </summary>
        [WebMethod]
        public bool SaveData(List<UpdateUserParamSettingDto> dtos)
        {
            //定义dt
            DataTable saveSetDt = new DataTable();
            // Each value set on a row is converted to its column's type, so a DTO value that
            // cannot convert to int or bool throws at the row assignment.
            saveSetDt.Columns.Add("ConfigModuleID", typeof(string));
            saveSetDt.Columns.Add("ColumnID", typeof(int));
            saveSetDt.Columns.Add("IsDisplay", typeof(bool));
            saveSetDt.Columns.Add("IsMustInput", typeof(bool));
            saveSetDt.Columns.Add("IsModifiable", typeof(bool));
            saveSetDt.Columns.Add("IsSummary", typeof(bool));
            saveSetDt.Columns.Add("IsMemory", typeof(bool));
            saveSetDt.Columns.Add("Expression", typeof(string));
            saveSetDt.Columns.Add("ShowOrder", typeof(int));
            saveSetDt.Columns.Add("Width", typeof(int));
            saveSetDt.Columns.Add("DisplayName", typeof(string));

            // An empty list gives a table with all eleven columns and no rows. A null list throws
            // when the loop starts.
            foreach (var item in dtos)
            {

                // NewRow only gives the row the table's schema. The row belongs to the table only
                // after Rows.Add below.
                var dr = saveSetDt.NewRow();
                dr["ConfigModuleID"] = item.ConfigModuleID;
                dr["ColumnID"] = item.ColumnID;
                dr["IsMustInput"] = item.IsMustInput;
                dr["IsModifiable"] = item.IsModifiable;
                dr["IsSummary"] = item.IsSummary;
                dr["IsMemory"] = item.IsMemory;
                // A null Expression is stored as an empty string, so this column never gets a null
                // from this method.
                dr["Expression"] = item.Expression ?? string.Empty;
                dr["Width"] = item.Width;
                dr["IsDisplay"] = item.IsDisplay;
                dr["ShowOrder"] = item.ShowOrder;
                dr["DisplayName"] = item.DisplayName;

                saveSetDt.Rows.Add(dr);
            }

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var updatepars = new SqlDbParameters();
                updatepars.Add("@updateData", saveSetDt);
                return false;
            }
        }



    }
}
