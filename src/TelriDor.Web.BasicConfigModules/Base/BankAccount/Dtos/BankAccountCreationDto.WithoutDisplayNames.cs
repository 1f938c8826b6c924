using TelriDor.Web.Config;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.BankAccount.Dtos
{
    public class BankAccountCreationDto : ICreation
    {
        /// <summary>
        /// 银行账户编号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 全称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 帐号
        /// </summary>
        public string AccountNumber { get; set; }

        /// <summary>
        /// 费用科目ID 
        /// 引用Sc_Fee_SetItemsDto
        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 开户银行ID
        /// </summary>
        public string BankId { get; set; }

        /// <summary>
        /// 账户类别ID
        /// </summary>
        public int AfId { get; set; }

        /// <summary>
        /// 开户日期
        /// </summary>
        public DateTime? CreateDate { get; set; }

        /// <summary>
        /// 币种
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }


        #region 初始化数据

        public DateTime CreateTime { get; set; } = DateTime.Now;

        public string UserId { get; set; } = UserInfoSetting.UserTypeID;

        #endregion 初始化数据
    }
}
