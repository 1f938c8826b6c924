/*
 * Loads and saves the system-level column plan for a module, sitting between the tenant plan in
 * OperatorLimit_ColumnsConfig and the prefabricated data it inherits. LoadDataTbaleSystem queries
 * GP_Se_SystemPlan and, if that returns no rows, loads the prefabricated plan for the same module
 * instead. LoadData maps the result onto Columns_Property objects, and SaveData writes all rows
 * through one table-valued parameter.
 */
using System.Collections.Generic;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System.Data;

namespace TelriDor.Web.UserParams
{
    public class SystemPlan : SystemPrefabricatedData, ISystemPlan
    {
        /// <summary>
        /// 加载数据
        /// </summary>
        public DataTable LoadDataTbaleSystem(Columns_Property dto)
        {
            IDbContextFactory dbContextFactory = IocInstance.Resolve<IDbContextFactory>("");
            using (IDbContext dbContext = dbContextFactory.Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@ConfigModuleID", dto.ConfigModuleID);
                DataTable _dt = dbContext.QueryDataTable("GP_Se_SystemPlan", parameters, null, null, CommandType.StoredProcedure);
                if(_dt.Rows.Count==0)
                {
                    // The fallback copies only the module ID and runs while this context is still
                    // open.
                    SystemPrefabricatedDataDto _prefabricatedDto =new SystemPrefabricatedDataDto();
                    _prefabricatedDto.ConfigModelid=dto.ConfigModuleID;
                    _dt=LoadDataTbalePerf(_prefabricatedDto);
                }
                return _dt;
            }
        }

        public IList<Columns_Property> LoadData(Columns_Property dto)
        {
            // Uses the same reflection mapping as the tenant LoadData; a result with no rows gives
            // an empty list.
            return CommonHelp.ConvertTo<Columns_Property>(LoadDataTbaleSystem(dto));
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="dto">参数集</param>
        /// <returns>是否成功</returns>
        public bool SaveData(List<SystemPlanDto> dto)
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("ColumnID", typeof(int));
            dataTable.Columns.Add("ConfigModuleID", typeof(int));
            // DefaultMustDisplay and IsMustFill are strings on SystemPlanDto but int columns here,
            // so each value must convert to an int when assigned to the row.
            dataTable.Columns.Add("DefaultMustDisplay", typeof(int));
            dataTable.Columns.Add("ShowOrder", typeof(int));
            dataTable.Columns.Add("DisplayName", typeof(string));
            dataTable.Columns.Add("IsMustFill", typeof(int));
            foreach (var item in dto)
            {
                DataRow newRow = dataTable.NewRow();
                newRow["ColumnID"] = item.ColumnID;
                newRow["ConfigModuleID"] = item.ConfigModuleID;
                newRow["DefaultMustDisplay"] = item.DefaultMustDisplay;
                newRow["ShowOrder"] = item.ShowOrder;
                newRow["DisplayName"] = item.DisplayName;
                newRow["IsMustFill"] = item.IsMustFill;
                dataTable.Rows.Add(newRow);
            }
            IDbContextFactory dbContextFactory = IocInstance.Resolve<IDbContextFactory>("");
            using (IDbContext dbContext = dbContextFactory.Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@updateData", dataTable);
                // Success means the procedure's return value is greater than zero.
                return dbContext.ExecuteReturnValueProcedure("Gp_Update_SysSystemPlanSetting", parameters) > 0;
            }
        }
    }
}
