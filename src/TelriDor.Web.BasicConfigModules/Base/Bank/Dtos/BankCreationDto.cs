/*
 * Carries the fields for adding a bank; AutoMapper fills it from BankDto and BankService.Insert
 * reads it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.Base.Bank.Dtos
{
    /// <summary>
    /// 添加结构
    /// </summary>
    public class BankCreationDto : ICreation
    {
        /// <summary>
        /// 银行编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 银行全名
        /// 
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 电话号码
        /// 
        /// </summary>
        public string PhoneNum { get; set; }

        /// <summary>
        /// 联系人
        /// 
        /// </summary>
        public string ContactMan { get; set; }

        /// <summary>
        /// 银行地址
        /// 
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Set when the object is constructed, so a mapped instance holds the moment Save built it;
        /// BankDto has no matching member to overwrite it.
        /// </summary>
        public DateTime CreateTime { get; set; } = DateTime.Now;

        /// <summary>
        /// Read from UserInfoSetting once per instance, at construction.
        /// </summary>
        public string UserId { get; set; } = UserInfoSetting.UserTypeID;
    }
}
