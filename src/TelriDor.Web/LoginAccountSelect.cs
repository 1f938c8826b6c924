/*
 * Serves the account-selection step of login without needing an authenticated session. The page
 * parameters (name, password and company name) are mapped to a UserInput, and the accounts found
 * for that user are placed in Context["account"] for the page.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Accounts;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Logins;
using System;
using System.Data.SqlClient;
using Galbenia;
using Galbenia.AutoMappers;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
namespace TelriDor.Web
{
    [NoNeedLogin]
    public class LoginAccountSelect : NoNeedLoginPageController<LoginAccountSelectParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            var dto = Resolve<Galbenia.AutoMappers.ICreateMapper>().Map<LoginAccountSelectParams, UserInput>(pageParams);


            Context["account"] = Resolve<IAccountInfo>().GetUserForAccount(dto);

        }
    }

    [Serializable]
    public class LoginAccountSelectParams : PageBaseParams
    {
        public string Name { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Defaults to an empty string rather than null when the request leaves it out.
        /// </summary>
        public string CompanyName { get; set; } = "";
    }
}
