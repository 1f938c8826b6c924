using System;

using SqlSugar;
namespace Ac.Model.Cashier
{
    /// <summary>
    /// 出纳账户
    /// 描述：
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Bas_Cashier_Account")]
    public class Ac_Bas_Cashier_Account_Db : BasicsDb
    {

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

    }
}
