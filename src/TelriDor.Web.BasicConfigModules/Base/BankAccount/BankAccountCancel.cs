/*
 * Shows a cancellation form seeded from the page parameters, then passes the submitted
 * BankAccountCancellationDto to IBankAccountService and returns the service's integer result.
 */
using Galbenia;
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Base.BankAccount.Dtos;

namespace TelriDor.Web.BasicConfigModules.Base.BankAccount
{
    [NeedLogin]
    public class BankAccountCancel : Page
    {
        protected IDependencyProvider Dependencies
        {
            get { return BasicConfigModuleDependencyProvider.Default; }
        }

        public override void Initialize()
        {
            base.Initialize();
            // The page parameters are cast to IHashObject and shown as the account being
            // cancelled.
            Context["Account"] = (IHashObject)pageParams;
        }

        [WebMethod]
        public int Cancel(BankAccountCancellationDto cancellation)
        {
            // The service is reached through .Object, and its wrapper is disposed when the call
            // returns.
            using (var accountSrv = Dependencies.GetService<IBankAccountService>())
            {
                return accountSrv.Object.Canceled(cancellation);
            }
        }
    }

}
