using System;

namespace Ac.Model.Report.FormulaReport
{
    /// <summary>
    /// 模板科目公式 数据表对应实体
    /// </summary>
    public class AtypeFormula
    {
        /// <summary>
        /// 报表模板科目表
        /// </summary>
        public long Mid { get; set; }

        /// <summary>
        /// 列类型
        /// </summary>
        public Enum.Report.ReportColumnType ColumnType { get; set; }

        /// <summary>
        /// 公式类型
        /// </summary>
        public Enum.Report.ReportOperator Operator { get; set; }

        /// <summary>
        /// 科目Aid
        /// </summary>
        public int Aid { get; set; }

        /// <summary>
        /// 取值规则
        /// </summary>
        public Ac.Model.Enum.Report.ReportValueSource ValueRule { get; set; }

        /// <summary>
        /// 科目借贷方向
        /// </summary>
        public bool Direction { get; set; }

        /// <summary>
        /// 是否有下级科目
        /// </summary>
        public bool IsParent { get; set; }
    }

    /// <summary>
    /// 科目信息
    /// </summary>
    public class AccountInfo
    {
        /// <summary>
        /// Id, Direction and the four Check flags are plain account attributes. ChildNodeIds is a
        /// reference and defaults to null, so readers must not assume an empty array.
        /// </summary>
        public int Id { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string TypeId { get; set; }
        public int SonNum { get; set; }
        /// <summary>
        /// 科目级次
        /// </summary>
        public int Leveal { get; set; }
        public bool Direction { get; set; }
        public int[] ChildNodeIds { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public bool CheckBtype { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public bool CheckDepartment { get; set; }
        /// <summary>
        /// 职员
        /// </summary>
        public bool CheckEmployee { get; set; }
        /// <summary>
        /// 项目
        /// </summary>
        public bool CheckPtype { get; set; }
    }

    /// <summary>
    /// 凭证信息
    /// </summary>
    public class VoucherData
    {
        /// <summary>
        /// Sums for one account: BorrowTotal is the debit total and LoanTotal the credit total,
        /// with Direction giving the account's normal side.
        /// </summary>
        public int Aid { get; set; }
        public bool Direction { get; set; }
        public decimal BorrowTotal { get; set; }
        public decimal LoanTotal { get; set; }
    }

    /// <summary>
    /// 期初余额信息
    /// </summary>
    public class IniData
    {
        /// <summary>
        /// Opening data for one account: YearTotal, IniTotal and PlTotal are separate amounts kept
        /// with the account's normal side in Direction.
        /// </summary>
        public int Aid { get; set; }
        public bool Direction { get; set; }
        public decimal YearTotal { get; set; }
        public decimal IniTotal { get; set; }
        public decimal PlTotal { get; set; }
    }
}
