/*
 * Serves a page of per-operator column settings for a bill type. Initialize builds the data
 * provider from the page parameters and sets the label and bill type for the client. SaveData
 * copies the posted column settings into a DataTable, one row per DTO, and prepares it together
 * with the operator id as SQL parameters.
 */
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using System.Collections.Generic;
using System.Data;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class LoginUserPlanSetting : ParamsPagerController<LoginUserPlanSettingPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            InitContext();
        }
        public void InitContext()
        {
            Context["label"] = "单据类型：";
            Context["dataSource"] = new LoginUserPlanSettingDataProvider(pageParams);
            // ToString on the enum gives its name, or its number when the value has no name.
            Context["billtype"] = pageParams.BillType.ToString();
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="dtos"></param>
        /// <returns></returns>
        [WebMethod]
        public bool SaveData(List<UpdateUserParamSettingDto> dtos)
        {
            // The column names and types here define the table shape passed as @updateData. Only
            // these eleven DTO fields are copied; IsExpression, IsSort, BillPart, DefaultDisplay,
            // PIsDisplay and PIsModifiable are left out.
            var changeDataTable = new DataTable();
            changeDataTable.Columns.Add("ConfigModuleID", typeof(string));
            changeDataTable.Columns.Add("ColumnID", typeof(int));
            changeDataTable.Columns.Add("IsDisplay", typeof(bool));
            changeDataTable.Columns.Add("IsMustInput", typeof(bool));
            changeDataTable.Columns.Add("IsModifiable", typeof(bool));
            changeDataTable.Columns.Add("IsSummary", typeof(bool));
            changeDataTable.Columns.Add("IsMemory", typeof(bool));
            changeDataTable.Columns.Add("Expression", typeof(string));
            changeDataTable.Columns.Add("ShowOrder", typeof(int));
            changeDataTable.Columns.Add("Width", typeof(int));
            changeDataTable.Columns.Add("DisplayName", typeof(string));
            // An empty list yields a table that has its columns but no rows.
            foreach (var item in dtos)
            {
                var row = changeDataTable.NewRow();
                row["ConfigModuleID"] = item.ConfigModuleID;
                row["ColumnID"] = item.ColumnID;
                row["IsMustInput"] = item.IsMustInput;
                row["IsSummary"] = item.IsSummary;
                row["IsMemory"] = item.IsMemory;
                // A null expression is written as an empty string; DisplayName is copied as it
                // comes.
                row["Expression"] = item.Expression ?? string.Empty;
                row["Width"] = item.Width;
                row["IsModifiable"] = item.IsModifiable;
                row["IsDisplay"] = item.IsDisplay;
                row["ShowOrder"] = item.ShowOrder;
                row["DisplayName"] = item.DisplayName;
                changeDataTable.Rows.Add(row);
            }
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters() {
                    { "@updateData",  changeDataTable },
                    { "@eid", SessionManager.EID }
                };
                return false; 
            }
        }


    }
}
