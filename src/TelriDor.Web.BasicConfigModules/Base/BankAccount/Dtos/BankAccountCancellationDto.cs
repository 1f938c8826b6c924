/*
 * Carries one cancellation request. The constructor stamps CancelTime with the local time and
 * UserId with UserInfoSetting.UserTypeID. Id, the dates and DestroyReson come from the caller.
 */
using TelriDor.Web.Config;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.BankAccount.Dtos
{
    public class BankAccountCancellationDto
    {
        public BankAccountCancellationDto()
        {
            CancelTime = DateTime.Now;
            UserId = UserInfoSetting.UserTypeID;
        }

        public DateTime CancelTime { get; set; }
        public string UserId { get; set; }
        public int Id { get; set; }
        public DateTime DestroyDate { get; set; }
        public DateTime CreateDate { get; set; }
        public string DestroyReson { get; set; }
    }
}
