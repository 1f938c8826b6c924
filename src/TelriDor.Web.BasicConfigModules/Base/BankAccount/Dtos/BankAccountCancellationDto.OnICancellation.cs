/*
 * Carries a bank account cancellation as an ICancellation. The caller fills Id, DestroyDate,
 * DestroyReson and CreateDate, while DestroyTime and UserId take the clock and the session's
 * ETypeID when the object is built.
 */
using TelriDor.Web.Config;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.BankAccount.Dtos
{
    public class BankAccountCancellationDto : ICancellation
    {
        public int Id { get; set; }

        public DateTime DestroyDate { get; set; }

        public string DestroyReson { get; set; }

        #region 初始化数据
        public DateTime DestroyTime { get; set; } = DateTime.Now;

        public string UserId { get; set; } = SessionManager.ETypeID;

        /// <summary>
        /// 开户日期
        /// </summary>
        public DateTime CreateDate { get; set; }

        #endregion 初始化数据
    }
}
