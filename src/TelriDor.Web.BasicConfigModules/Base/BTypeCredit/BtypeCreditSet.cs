/*
 * Login-only page for setting one credit value. Initialize puts the page parameters into Context
 * under data. The Save web method passes the posted dto to BTypeCreditHelper.Save and returns its
 * integer result unchanged.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.BasicConfigModules.Base.BTypeCredit.Dtos;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.BasicConfigModules.Base.BTypeCredit.PageActions;
using TelriDor.Web.BasicConfigModules.Base.BTypeCredit.Service;
using TelriDor.DbConnection;
using Galbenia;
using TelriDor.Web.FrameWorks;
using Galbenia.Dependency;

namespace TelriDor.Web.BasicConfigModules.Base.BTypeCredit
{
    [NeedLogin]
    public class BtypeCreditSet : ParamsPagerController
    {
        public override void Initialize()
        {
            base.Initialize();
            InitContext();
        }

        private void InitContext()
        { 
            Context["data"] = pageParams;
        }

        [WebMethod]
        public int Save(BTypeCreditDto dto)
        {
            return BTypeCreditHelper.Save(dto);
        }
    }
}
