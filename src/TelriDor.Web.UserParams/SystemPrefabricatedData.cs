/*
 * Lowest level of the column plan lookup: loads the prefabricated plan for a module from
 * Sys_SystemPrefabricated_Plan. It derives from CommonHelp, so SystemPlan and
 * OperatorLimit_ColumnsConfig inherit both this lookup and the table-to-object helpers.
 */
using System.Collections.Generic;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System.Data;

namespace TelriDor.Web.UserParams
{
    public class SystemPrefabricatedData : CommonHelp,ISystemPrefabricatedData
    {
        public DataTable LoadDataTbalePerf(SystemPrefabricatedDataDto dto)
        {
            IDbContextFactory dbContextFactory = IocInstance.Resolve<IDbContextFactory>("");
            using (IDbContext dbContext = dbContextFactory.Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@ConfigModelid", dto.ConfigModelid);
                return dbContext.QueryDataTable("Sys_SystemPrefabricated_Plan", parameters, null, null, CommandType.StoredProcedure);
            }
        }

        public IList<Columns_Property> LoadData(SystemPrefabricatedDataDto dto)
        {
            // Maps rows onto Columns_Property by exact column-name match.
            return CommonHelp.ConvertTo<Columns_Property>(LoadDataTbalePerf(dto));
        }
    }
 }
