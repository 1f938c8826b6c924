/*
 * Data shapes for formula settings. FormulaEntity holds one bill formula, its list of used fields
 * and the captions written to the formula log. The Bill_ and Report_ classes map formula and
 * detail rows through TableMapper. The remaining types carry bill names, existing formulas, a
 * report-formula operation request and the outcome of a save. None of these types has behavior of
 * its own, so every rule about them lives in the code that fills and reads them.
 */
using Galbenia.Web.Script;
using JalviTec.ORM;
using System.Collections.Generic;

namespace TelriDor.Web.CommonModules.Formula
{
    /// <summary>
    /// 单据公式(Bill_FormulaConfig 的一行, 及其公式字段与日志所需的名称)
    /// </summary>
    public class FormulaEntity
    {
        /// <summary>
        /// KeyID and DataField also appear on Bill_FormulaConfigDetail, so the formula and its
        /// detail rows share these column names.
        /// </summary>
        public string KeyID { get; set; }
        public string DataField { get; set; }
        /// <summary>
        /// UDFormulaStr and UDFormulaValue are both kept as plain strings, and nothing here checks
        /// or parses them.
        /// </summary>
        public string UDFormulaStr { get; set; }
        public string UDFormulaValue { get; set; }
        public int DigitNum { get; set; }
        public int ShowSum { get; set; }
        /// <summary>
        /// BillType is an int here, unlike the BillType enum taken by BillIndexHelper, so it holds
        /// the raw number.
        /// </summary>
        public bool IsViewControl { get; set; }
        public int BillType { get; set; }

        /// <summary>
        /// 公式用到的字段(Bill_FormulaConfigDetail)
        /// </summary>
        public List<Bill_FormulaConfigDetail> FormulaColumnValueList { get; set; } = new List<Bill_FormulaConfigDetail>();

        /// <summary>
        /// 字段名称、设计名称与表格名称, 记入公式日志
        /// </summary>
        public string DataFieldName { get; set; }
        public string DesignCaption { get; set; }
        public string GridCaption { get; set; }
    }

    /// <summary>
    /// 单据公式用到的一个字段
    /// </summary>
    [TableMapper("Bill_FormulaConfigDetail")]
    public class Bill_FormulaConfigDetail
    {
        public string KeyID { get; set; }
        public string DataField { get; set; }
        public string FormulaColumnValue { get; set; }
    }

    /// <summary>
    /// 报表公式(多维查询/多维汇总)
    /// </summary>
    [TableMapper("Report_FormulaConfig")]
    public class Report_FormulaConfig
    {
        public string DesignCaption { get; set; }
        public string DataField { get; set; }
        public string KeyID { get; set; }
        public string UDFormulaStr { get; set; }
        public string UDFormulaValue { get; set; }
        public int DigitNum { get; set; }
        public int ShowSum { get; set; }
        /// <summary>
        /// Report formulas carry a DataType string, which bill formulas do not have.
        /// </summary>
        public string DataType { get; set; }
    }

    /// <summary>
    /// 报表公式用到的一个字段
    /// </summary>
    [TableMapper("Report_FormulaConfigDetail")]
    public class Report_FormulaConfigDetail
    {
        public string KeyID { get; set; }
        public string DataField { get; set; }
        public string FormulaColumnValue { get; set; }
    }

    /// <summary>
    /// 一张单据(表格)的类型与名称
    /// </summary>
    public class FormulaBillType
    {
        public string KeyID { get; set; }
        public int BillType { get; set; }
        public string BillName { get; set; }
    }

    /// <summary>
    /// 某单据已有(或已写入)的公式
    /// </summary>
    public class CheckExistFormulaOutput
    {
        public string BillName { get; set; }
        public string Caption { get; set; }
        public string FormulaContent { get; set; }
    }

    /// <summary>
    /// 报表公式的操作
    /// </summary>
    public enum ReportFormulaMethodType
    {
        // numbers not shown by the project
        ClearFormula = 0,
        DelFormula = 1
    }

    /// <summary>
    /// 报表公式的一次操作及其参数(keyid, datafield)
    /// </summary>
    public class ReportFormulaMethodDto
    {
        public ReportFormulaMethodType MethodName { get; set; }
        /// <summary>
        /// Args is an IHashObject, so keyid and datafield are looked up by key at run time, with no
        /// compile-time check that they are present.
        /// </summary>
        public IHashObject Args { get; set; }
    }

    /// <summary>
    /// 保存结果: 是否成功, 说明, 代码(1001: 同一表格已有同名公式)
    /// </summary>
    public class Result
    {
        /// <summary>
        /// This constructor leaves Success at false and Message at null, so a result built from a
        /// code alone always reads as not successful.
        /// </summary>
        public Result(string code)
        {
            Code = code;
        }

        public Result(bool success, string message, string code)
        {
            Success = success;
            Message = message;
            Code = code;
        }

        public bool Success { get; set; }
        public string Message { get; set; }
        public string Code { get; set; }
    }
}
