/*
 * Adds a named equipment status through an Ajax-callable page method. Save binds the name and
 * SessionManager.EID as parameters, then runs one SQL batch that inserts a row only when no row
 * with that name exists yet.
 */
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using System.Linq;
using System.Web;

namespace TelriDor.Web.CommonModules.ReportSelectors.EquipmentStatus
{
    public class EquipmentStatusAdd : Page
    {


        public override void Initialize()
        {
            base.Initialize();
        }


        [WebMethod]
        public int Save(string name)
        {
            using (var eassisdbContext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@name", name);
                parameters.Add("@operatorid", SessionManager.EID);

                // The new ShowOrder is one past the current highest, read from the top row sorted
                // descending; for example, a highest ShowOrder of 7 gives the new row 8.
                var result = eassisdbContext.Execute(@"if not exists(select * from Bas_EquipmentStatus where Name=@name)
	                                    insert into Bas_EquipmentStatus(Name,Maker,CreateTime,ShowOrder)
		                                    select top 1 @name,@operatorid,getdate(), (ShowOrder+1) from Bas_EquipmentStatus order by ShowOrder desc", parameters);

                return result;
            }
        }


    }
}
