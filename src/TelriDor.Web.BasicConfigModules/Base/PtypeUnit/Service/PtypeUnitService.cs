/*
 * Implements IPtypeUnitService through stored procedures. Each call creates an IDbContext from the
 * IoC container and disposes it afterwards. Gp_DelPtypeUnit receives only the unit id.
 * Gp_SavePtypeUnit receives the id, code, name, comment and optype.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Base.PtypeUnit.Dtos;
using TelriDor.Web.BasicConfigModules.Domain;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeUnit.Service
{
    public class PtypeUnitService : IPtypeUnitService
    {
        public void DoDelete(PtypeUnitDto dto)
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@Unitid", dto.UId);
                dbContext.ExecuteNonQueryProcedure("Gp_DelPtypeUnit", p);
            }

        }

        public void DoSave(PtypeUnitDto dto)
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters p = new SqlDbParameters();
                p.Add("@Unitid", dto.UId);
                p.Add("@UserCode", dto.UserCode);
                p.Add("@FullName", dto.FullName);
                // A null comment is sent as an empty string, not as a null parameter.
                p.Add("@Comment", dto.Comment ?? string.Empty);
                p.Add("@optype", dto.OpType);
                dbContext.ExecuteNonQueryProcedure("Gp_SavePtypeUnit", p);
            }


        }

    }

}
