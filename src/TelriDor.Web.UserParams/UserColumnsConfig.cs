/*
 * Loads and saves a user's own column layout for a configurable module. LoadData wraps the module
 * id in a Columns_Property. LoadDataTbaleUserCol reads the user's rows through GP_Se_UserPlan and
 * falls back to LoadDataDataTableOper. LoadDatalist turns the rows into Columns_Property objects.
 * SaveData packs the edited columns into a DataTable for Gp_Update_SysUserLimitPlanSetting. Both
 * reading and saving use SessionManager.EID for @Eid, not a value from the caller.
 */
using System;
using System.Collections.Generic;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System.Data;

namespace TelriDor.Web.UserParams
{
    public class UserColumnsConfig : OperatorLimit_ColumnsConfig,IUserColumnsConfig
    {
        /// <summary>
        /// 加载数据
        /// </summary>
        public DataTable LoadDataTbaleUserCol(Columns_Property dto)
        {
            IDbContextFactory dbContextFactory = IocInstance.Resolve<IDbContextFactory>("");
            using (IDbContext dbContext = dbContextFactory.Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                // Only ConfigModuleID is read from dto, and @i is always 0 here.
                parameters.Add("@ConfigModuleID", dto.ConfigModuleID);
                parameters.Add("@i", 0);
                parameters.Add("@Eid", SessionManager.EID);
                DataTable _dt = dbContext.QueryDataTable("GP_Se_UserPlan", parameters, null, null, CommandType.StoredProcedure);
                if(_dt.Rows.Count==0)
                {
                    // Falls back only when the user has no rows of their own.
                    _dt=LoadDataDataTableOper(dto);
                }
                return _dt;
            }
        }

        public List<Columns_Property> LoadData(UserColumnsConfig_LoadDataDto dto)
        {
            // The new Columns_Property carries just the module id, since LoadDataTbaleUserCol
            // reads nothing else from it.
            Columns_Property _Columns_Propertyinentity =new Columns_Property();
            _Columns_Propertyinentity.ConfigModuleID=dto.ConfigModuleID;
            return this.LoadDatalist(LoadDataTbaleUserCol(_Columns_Propertyinentity));
        }

        /// <summary>
        /// Only ConfigModuleID, columnid and showorder are copied. The other properties keep their
        /// defaults, and a DBNull in either int column throws.
        /// </summary>
        public List<Columns_Property> LoadDatalist(DataTable dt)
        {
            List<Columns_Property> temp = new List<Columns_Property>();
            // Rows keep the order the procedure returned them in. No sorting by showorder happens
            // here.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                Columns_Property _Columns_Propertyinentity = new Columns_Property();
                _Columns_Propertyinentity.ConfigModuleID = dt.Rows[i]["ConfigModuleID"].ToString();
                _Columns_Propertyinentity.columnid = Convert.ToInt32(dt.Rows[i]["columnid"]);
                _Columns_Propertyinentity.showorder = Convert.ToInt32(dt.Rows[i]["showorder"]);
                temp.Add(_Columns_Propertyinentity);
            }
            return temp;
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="dto">参数集</param>
        /// <returns>是否成功</returns>
        public bool SaveData(List<UserColumnsConfigDto> dto)
        {
            // Builds the table passed as @updateData, with seven fixed column names and types. An
            // empty list sends an empty table.
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("ColumnID", typeof(int));
            dataTable.Columns.Add("ConfigModuleID", typeof(int));
            dataTable.Columns.Add("Eid", typeof(int));
            dataTable.Columns.Add("UserDisplayName", typeof(string));
            dataTable.Columns.Add("UserDefaultMustDisplay", typeof(string));
            dataTable.Columns.Add("UserShowOrder", typeof(int));
            dataTable.Columns.Add("IsReadonly", typeof(int));
            foreach (var item in dto)
            {
                DataRow newRow = dataTable.NewRow();
                // Each DTO becomes one row, with values assigned by column name. A value that
                // cannot be converted to its column's type makes the DataRow assignment throw.
                newRow["ColumnID"] = item.ColumnID;
                newRow["ConfigModuleID"] = item.ConfigModuleID;
                // Eid always comes from the session, and item.Eid is ignored.
                newRow["Eid"] = SessionManager.EID;
                newRow["UserDisplayName"] = item.UserDisplayName;
                newRow["UserDefaultMustDisplay"] = item.UserDefaultMustDisplay;
                newRow["UserShowOrder"] = item.UserShowOrder;
                newRow["IsReadonly"] = item.IsReadonly;
                dataTable.Rows.Add(newRow);
            }
            IDbContextFactory dbContextFactory = IocInstance.Resolve<IDbContextFactory>("");
            using (IDbContext dbContext = dbContextFactory.Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@updateData", dataTable);
                // A return value greater than zero means success.
                return dbContext.ExecuteReturnValueProcedure("Gp_Update_SysUserLimitPlanSetting", parameters) > 0;
            }
        }

    }
}
