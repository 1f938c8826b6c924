/*
 * Login-only page whose web method forwards the current user's EID plus the posted nid, fullname,
 * comment and ntype to the stored procedure Gp_DealEcoProductType. It returns the procedure's
 * return value.
 */
using Galbenia;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Languages;
using TelriDor.Web.Models;
using System.Data;

namespace TelriDor.Web.BasicConfigModules.EcoProduct
{
    [NeedLogin]
    public class EcoProductType : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }

        //操作商品类型
        [WebMethod("")]
        public int dealEcoProductType(IHashObject data)
        {
            int rev = -1;
            SqlDbParameters parameters = new SqlDbParameters();
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                parameters.Add("@Operatorid", SessionManager.EID);
                // A missing nid is sent as the string "0", and the other missing fields as empty
                // strings, so the procedure always receives every parameter.
                parameters.Add("@nid", data.GetValue("nid", "0"));
                parameters.Add("@fullname", data.GetValue("fullname", ""));
                parameters.Add("@comment", data.GetValue("comment", ""));
                parameters.Add("@ntype", data.GetValue("ntype", ""));

                // The procedure's return value replaces the initial -1; an exception from the call
                // propagates instead of returning.
                rev = db.ExecuteReturnValueProcedure("Gp_DealEcoProductType", parameters);
            }

            return rev;
        }
    }
}
