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
        IniLoanTotal = 9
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
    }
}
