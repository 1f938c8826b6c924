/*
 * Holds a batch of bank ids for BankService.Delete, plus a deletion time and a user id that are
 * filled in at construction.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.Base.Bank.Dtos
{
    /// <summary>
    /// 删除结构
    /// </summary>
   public class BankDeletionDto:IDeletion
    {
        /// <summary>
        /// 删除的ID集合
        /// </summary>
        public List<int> DeletedIds { get; set; }

       public DateTime DeleteTime { get; set; }=DateTime.Now;

       public string UserId { get; set; } = UserInfoSetting.UserTypeID;
    }
}
