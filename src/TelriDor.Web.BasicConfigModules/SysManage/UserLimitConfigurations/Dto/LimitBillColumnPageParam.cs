/*
 * Page parameters; Initialize reads EID to choose between required-field and per-operator column
 * modes.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations.Dto;

[Serializable]
public class LimitBillColumnPageParam : PageBaseParams
{
    public int EID { get; set; }
    public string EFullName { get; set; }
}
