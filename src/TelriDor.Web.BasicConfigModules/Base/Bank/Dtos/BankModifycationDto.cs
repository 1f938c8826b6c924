/*
 * Carries the fields for editing an existing bank; AutoMapper fills it from BankDto and
 * BankService.Update reads it.
 */
using System;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.Base.Bank.Dtos
{
    /// <summary>
    /// 修改结构
    /// </summary>
   public class BankModifycationDto:IModifycation
    {
        public int Id { get; set; }

        /// <summary>
        /// 银行编号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 全银行名
        /// </summary>
        public string FullName { get; set; }

        public string PhoneNum { get; set; }

        public string ContactMan { get; set; }

        /// <summary>
        /// 银行地址
        /// </summary>
        public string Address { get; set; }

        public string Comment { get; set; }

       public DateTime ModifyTime { get; set; }=DateTime.Now;

       /// <summary>
       /// Taken from SessionManager.ETypeID, not from UserInfoSetting as in the creation and
       /// deletion DTOs.
       /// </summary>
       public string UserId { get; set; } = SessionManager.ETypeID;
    }
}
