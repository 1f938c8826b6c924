/*
 * Lists bank accounts through BankAccountListPagerDataSource. Delete wraps one id in a
 * BankAccountDeletionDto and returns the service's result.
 */
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Base.BankAccount.Dtos;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.BankAccount
{
    [NeedLogin]
    public class BankAccountList : Page
    {
        protected IDependencyProvider Dependencies
        {
            get { return BasicConfigModuleDependencyProvider.Default; }
        }

        public override void Initialize()
        {
            base.Initialize();
            Context["Accounts"] = new BankAccountListPagerDataSource();
            Context["NeedSType"] = VersionInfo.IsS9Version();
            // All five action flags are set to true unconditionally, so every action is offered.
            Context["PermitedToAdd"] = true;
            Context["PermitedToModify"] = true;
            Context["PermitedToDelete"] = true;
            Context["PermitedToReplicate"] = true;
            Context["PermitedToCancel"] = true;
        }

        [WebMethod]
        public int Delete(int id)
        {
            using (var accountSrv = Dependencies.GetService<IBankAccountService>())
            {
                // The deletion DTO's constructor stamps DeleteTime and UserId, so only the id list
                // is set here.
                return accountSrv.Object.Delete(new BankAccountDeletionDto() {
                    DeletedIds = new List<int>() { id }
                });
            }
        }
    }

}
