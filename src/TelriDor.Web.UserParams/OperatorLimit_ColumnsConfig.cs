/*
 * Reads and writes a tenant's column display settings for a module. LoadDataDataTableOper queries
 * the tenant's own plan using the session EID. When that returns no rows, it falls back to the
 * inherited SystemPlan lookup, which itself falls back to prefabricated data. LoadData maps the
 * resulting table onto Columns_Property objects, and SaveData sends all edited rows in one
 * table-valued parameter.
 */
using System.Collections.Generic;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System.Data;

namespace TelriDor.Web.UserParams
{
    public class OperatorLimit_ColumnsConfig : SystemPlan,IOperatorLimit_ColumnsConfig
    {
        /// <summary>
        /// 加载数据
        /// </summary>
 
        public DataTable LoadDataDataTableOper(Columns_Property dto)
        {
            IDbContextFactory dbContextFactory = IocInstance.Resolve<IDbContextFactory>("");
            using (IDbContext dbContext = dbContextFactory.Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@ConfigModuleID", dto.ConfigModuleID);
                parameters.Add("@i", 1);
                parameters.Add("@Eid", SessionManager.EID);
               // The query's column names must match the Columns_Property property names exactly
               // for LoadData to map them.
               DataTable _dt1 = dbContext.QueryDataTable("GP_Se_UserPlan", parameters, null, null, CommandType.StoredProcedure);
                //1判断租户管理员自定义配置
             if(_dt1.Rows.Count==0)
                 {//2判断系统内置配置
                  // The fallback opens its own database context while this one is still open.
                  _dt1=  LoadDataTbaleSystem(dto);
                }
                return _dt1;
            }
        }

        public IList<Columns_Property> LoadData(OperatorLimit_ColumnsConfig_LoadDataDto dto)
        {
            Columns_Property _Columns_Propertyinentity =new Columns_Property();
            // Only ConfigModuleID is taken from the request; the tenant comes from the session.
            _Columns_Propertyinentity.ConfigModuleID=dto.ConfigModuleID;
            return CommonHelp.ConvertTo<Columns_Property>(LoadDataDataTableOper(_Columns_Propertyinentity));
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="dto">参数集</param>
        /// <returns>是否成功</returns>
        public bool SaveData(List<OperatorLimit_ColumnsConfigDto> dto)
        {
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
                newRow["ColumnID"] = item.ColumnID;
                newRow["ConfigModuleID"] = item.ConfigModuleID;
                // Eid always comes from the session, never from the item's own Eid.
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
                // Success means the procedure's return value is greater than zero; an empty list
                // still calls the procedure with an empty table.
                return dbContext.ExecuteReturnValueProcedure("Gp_Update_SysUserPlanSetting", parameters) > 0;
            }
        }

    }
}
