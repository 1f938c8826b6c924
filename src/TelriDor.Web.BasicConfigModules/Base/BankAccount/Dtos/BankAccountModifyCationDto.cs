/*
 * Holds the fields for updating an existing bank account, chosen by Save when Type is 3 and filled
 * from a BankAccountDto through AutoMapper.
 */
using TelriDor.Web.Config;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.BankAccount.Dtos
{
    public class BankAccountModifyCationDto : IModifycation
    {
        /// <summary>
        /// The text members start as empty strings, so any member left unset is sent as "" rather
        /// than null.
        /// </summary>
        public string UserCode { get; set; } = string.Empty;
        public string FullName { get; set; } = string.Empty;
        public string AccountNumber { get; set; } = string.Empty;
        public string SFullName { get; set; } = string.Empty;
        public string BankId { get; set; } = string.Empty;
        public string BankFullName { get; set; } = string.Empty;
        public string ATypeFullName { get; set; } = string.Empty;
        public string CidFullName { get; set; } = string.Empty;
        public string Comment { get; set; } = string.Empty;

        /// <summary>
        /// ModifyTime and UserId are stamped at construction, with the local time and
        /// UserInfoSetting.UserTypeID.
        /// </summary>
        public BankAccountModifyCationDto()
        {
            ModifyTime = DateTime.Now;
            UserId = UserInfoSetting.UserTypeID;
        }

        public DateTime ModifyTime { get; set; }
        public string UserId { get; set; }
        /// <summary>
        /// Id selects the account to update, unlike the creation DTO, which has no Id.
        /// </summary>
        public int Id { get; set; }
        public int Sid { get; set; }
        public int AfId { get; set; }
        public DateTime? CreateDate { get; set; }
        public int Cid { get; set; }
    }
}
