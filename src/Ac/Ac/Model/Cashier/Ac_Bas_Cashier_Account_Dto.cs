using System;
using Ac.Model.Enum;

using SqlSugar;

namespace Ac.Model.Cashier
{
    /// <summary>
    /// 出纳账户
    /// 描述：
    /// </summary>
    [Serializable]
    public class Ac_Bas_Cashier_Account_Dto
    {
        /// <summary>
        /// Key of the account row, carried so that an edit or delete marked by OperationType can
        /// find the record it applies to.
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 账套
        /// </summary>
        public int Sid { get; set; }
        /// <summary>
        /// 账户代码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 账户名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 关联会计科目
        /// </summary>
        public int Aid { get; set; }

        /// <summary>
        /// 开户银行
        /// </summary>
        public string BankName { get; set; }

        /// <summary>
        /// 银行账号
        /// </summary>
        public string BankAccount { get; set; }

        /// <summary>
        /// 账户类型
        /// </summary>
        public int AccountType { get; set; }
        /// <summary>
        /// 余额上限
        /// </summary>
        public decimal UpperTotal { get; set; }
        /// <summary>
        /// 余额下限
        /// </summary>
        public decimal LowerTotal { get; set; }

        /// <summary>
        /// 是否停用
        /// </summary>
        public bool IsStop { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string? Comment { get; set; }

        /// <summary>
        /// Audit timestamp; ModifyDate stays null until the record is first changed.
        /// </summary>
        public DateTime CreateDate { get; set; }
        public DateTime? ModifyDate { get; set; }
        /// <summary>
        /// Name of the linked accounting subject Aid, filled by a join for display rather than
        /// stored on the account table.
        /// </summary>
        public string AFullName { get; set; }
        /// <summary>
        /// Currency of the account, not stored on the account table itself; filled in when the DTO
        /// is built.
        /// </summary>
        public int Cid { get; set; }

        #region 基础方法
        /// <summary>
        /// 操作类型
        /// </summary>
        public OperationType OperationType { get; set; }
        #endregion
    }
}
