using System;

namespace Ac.Model.Enum.Report
{
    /// <summary>
    /// 预算、分配 公式行类型
    /// </summary>
    [Serializable]
    public enum DistributionFormulaType
    {
        //0无 1期末余额 2期末借方余额 3期末贷方余额 4本期累计发生额 5本期累计借方发生额 6本期累计贷方发生额 7期初余额 8期初借方余额 9期初贷方余额
        None = 0,
        /// <summary>
        /// Values 1 to 9 match the numbered list above; they are saved with formulas, so keep them
        /// fixed.
        /// </summary>
        EndTotal = 1,
        EndBorrowTotal = 2,
        EndLoanTotal = 3,
        Total = 4,
        BorrowTotal = 5,
        LoanTotal = 6,
        IniTotal = 7,
        IniBorrowTotal = 8,
        IniLoanTotal = 9,
        /// <summary>
        /// The cash flow names: 期初余额 is 7, the accumulated debit and credit of an account in
        /// the column's range are 5 and 6.
        /// </summary>
        期初余额 = IniTotal,
        科目累计借方 = BorrowTotal,
        科目累计贷方 = LoanTotal,
        // numbers not shown by the project
        本月借方 = 10,
        本月贷方 = 11,
        本月借方绝对值 = 12,
        本月贷方绝对值 = 13
    }

    /// <summary>
    /// 预算、分配 公式行格类型
    /// </summary>
    [Serializable]
    public enum DistributionFormulaCellType
    {
        //0无 1项目 2项目代码 3科目代码
        None = 0,
        /// <summary>
        /// Tells how a formula cell names its target: by project, project code or account code.
        /// </summary>
        Project = 1,
        ProjectUserCode = 2,
        AccountUserCode = 3
    }

    /// <summary>
    /// 预算、分配2 公式行格列类型
    /// </summary>
    [Serializable]
    public enum DistributionFormulaColumnType
    {
        /// <summary>
        /// 本期累计
        /// </summary>
        CurrentPeriodTotal = 1,

        /// <summary>
        /// 上期累计
        /// </summary>
        LastPeriodTotal = 2,

        /// <summary>
        /// 本年累计
        /// </summary>
        CurrentYearTotal = 3,

        /// <summary>
        /// The names the cash flow services use for the same columns.
        /// </summary>
        本期 = CurrentPeriodTotal,
        本期金额 = CurrentPeriodTotal,
        上期 = LastPeriodTotal,
        上期金额 = LastPeriodTotal,
        本年 = CurrentYearTotal,
        本年金额 = CurrentYearTotal,
    }
}
