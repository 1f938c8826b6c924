/*
 * Request and response shapes for the column-list WebMethods. The input names a page, column page,
 * detail part and operator. Each output row pairs an IsX flag telling whether a switch may be
 * changed with an IsX_Val holding its current value.
 */
namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations.Dto;

public class LimitBillColumnConfigDetailPartInput
{
    public string PageID { get; set; }
    public string ColumnPage { get; set; }
    public string DetailPart { get; set; }
    /// <summary>
    /// Zero or negative selects the required-field mode instead of a single operator.
    /// </summary>
    public int EID { get; set; }
}

public class LimitBillColumnConfigDetailPartOutPut
{
    public string PageID { get; set; }
    public string DetailPart { get; set; }
    public string GridConfigID { get; set; }
    public string ColumnDataField { get; set; }
    public string ColumnName { get; set; }
    public bool IsVisible { get; set; }
    public bool IsVisible_Val { get; set; }
    public bool IsModify { get; set; }
    public bool IsModify_Val { get; set; }
    public bool IsRequire { get; set; }
    public bool IsRequire_Val { get; set; }
}
