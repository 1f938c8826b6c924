/*
 * Carries a batch of bank account ids for IBankAccountService.Delete, with a deletion time and a
 * user id set when the object is constructed.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Config;


namespace TelriDor.Web.BasicConfigModules.Base.BankAccount.Dtos
{
    public class BankAccountDeletionDto : IDeletion
    {
        #region IDeletetable Members

        public List<int> DeletedIds { get; set; }

        public DateTime DeleteTime { get; set; } = DateTime.Now;
        
        public string UserId { get; set; } = UserInfoSetting.UserTypeID;
        #endregion
    }
}
