/*
 * Holds the ids to delete. The constructor stamps DeleteTime with the local time and UserId with
 * UserInfoSetting.UserTypeID. DeletedIds has no default and stays null until the caller sets it.
 */
using TelriDor.Web.Config;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.BankAccount.Dtos
{
    public  class BankAccountDeletionDto : IDeletion
    {
        public BankAccountDeletionDto()
        {
            DeleteTime = DateTime.Now;
            UserId = UserInfoSetting.UserTypeID;
        }
        public List<int> DeletedIds { get; set; }
        public DateTime DeleteTime { get; set; }
        public string UserId { get; set; }
    }
}
