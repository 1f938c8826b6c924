/*
 * Login-only page that looks up the first EcoProduct row matching the nid in its page parameters.
 * It puts that row's ztkey into the page context.
 */
using Galbenia;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Languages;
using TelriDor.Web.Models;
using System.Data;
using System.Linq;

namespace TelriDor.Web.BasicConfigModules.EcoProduct
{
    [NeedLogin]
    public class EcoProductViewKey : Page
    {
        private IHashObject PageParams;
        public override void Initialize()
        {
            base.Initialize();
            PageParams = pageParams;

            string key = string.Empty;
            SqlDbParameters parameters = new SqlDbParameters();

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // A missing nid is sent as "0", and it is bound as a parameter rather than joined
                // into the SQL text.
                parameters.Add("nid", PageParams.GetValue("nid", "0"));

                DataRow dr = db.ExecuteFirstRowSQL("select top 1 * from EcoProduct where nid = @nid", parameters);

                // When no row matches, key stays empty, so the page always receives a string.
                if (dr != null)
                {
                    key = dr["ztkey"].ToString();
                }
            }

            Context["key"] = key;
        }
    }
}
