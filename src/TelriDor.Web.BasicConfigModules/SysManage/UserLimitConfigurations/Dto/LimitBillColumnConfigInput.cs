/*
 * Payload for saving column settings. Save turns each Details entry into one Sys_LimitColumnUser
 * row for EID and replaces the stored rows of the first entry's page and of each DetailPart
 * present.
 */
using System;
using System.Collections.Generic;
namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations.Dto;

[Serializable]
public class LimitBillColumnConfigInput
{
    public int EID { get; set; }

    public string EFullName { get; set; }

    public List<LimitBillColumnConfigInputDetail> Details { get; set; }
}

[Serializable]
public class LimitBillColumnConfigInputDetail
{
    public string PageID { get; set; }
    /// <summary>
    /// Starts as an empty string rather than null; Save still passes it through AsEmptyTrimIfNull.
    /// </summary>
    public string GridConfigID { get; set; } = "";
    public string DetailPart { get; set; }
    public string ColumnDataField { get; set; }
    public string ColumnName { get; set; }
    public bool IsVisible { get; set; }
    public bool IsModify { get; set; }
    public bool IsRequire { get; set; }

}
