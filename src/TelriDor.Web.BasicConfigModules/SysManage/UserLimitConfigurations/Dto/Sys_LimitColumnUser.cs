/*
 * Maps the Sys_LimitColumnUser table, one row per operator, page, detail part and column field,
 * recording whether the column is shown, editable and required. LimitBillColumnConfig.Save deletes
 * and reinserts these rows per page and detail part. GetDetailPartColumnList reads them back by
 * column field. LimitBillColumnConfigCopy clones one operator's rows onto other operators.
 */
using System;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations.Dto;

[Serializable]
[TableMapper("Sys_LimitColumnUser", "列配置用户表")]
public class Sys_LimitColumnUser
{
    [ColumnMapper(ColumnName = "Id", ColumnDataType = "INT", IsPrimaryKey = true, IsIdentity = true, ColumnDescription = "编号")]
    public int Id { get; set; }

    [ColumnMapper(ColumnName = "PageID", ColumnDataType = "NVARCHAR(200)", ColumnDescription = "页面id")]
    public string PageID { get; set; }

    /// <summary>
    /// Stored as a single character, so longer DetailPart values do not fit this column.
    /// </summary>
    [ColumnMapper(ColumnName = "DetailPart", ColumnDataType = "NVARCHAR(1)", ColumnDescription = "表头表体标识")]
    public string DetailPart { get; set; }

    [ColumnMapper(ColumnName = "GridConfigID", ColumnDataType = "NVARCHAR(200)", ColumnDescription = "表格配置ID")]
    public string GridConfigID { get; set; }

    [ColumnMapper(ColumnName = "ColumnDataField", ColumnDataType = "NVARCHAR(200)", ColumnDescription = "列DataField")]
    public string ColumnDataField { get; set; }

    [ColumnMapper(ColumnName = "ColumnName", ColumnDataType = "NVARCHAR(200)", ColumnDescription = "列名称")]
    public string ColumnName { get; set; }

    /// <summary>
    /// Save stores input.EID as given, so rows for the zero or negative required-field mode also
    /// land here.
    /// </summary>
    [ColumnMapper(ColumnName = "EID", ColumnDataType = "INT", ColumnDescription = "操作员ID")]
    public int EID { get; set; }

    [ColumnMapper(ColumnName = "IsVisible", ColumnDataType = "BIT", ColumnDescription = "是否显示")]
    public bool IsVisible { get; set; }

    [ColumnMapper(ColumnName = "IsModify", ColumnDataType = "BIT", ColumnDescription = "是否修改")]
    public bool IsModify { get; set; }

    [ColumnMapper(ColumnName = "IsRequire", ColumnDataType = "BIT", ColumnDescription = "是否必填")]
    public bool IsRequire { get; set; }
 
    /// <summary>
    /// LimitBillColumnConfig.Save never sets this, so its rows get 0; the copy page keeps the
    /// source row's value.
    /// </summary>
    [ColumnMapper(ColumnName = "ShowOrder", ColumnDataType = "INT", ColumnDescription = "排序值")]
    public int ShowOrder { get; set; }
}
