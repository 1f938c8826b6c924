/*
 * Carries a copy request: the source operator's EID and, in Details, the target operator IDs.
 */
using System;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations.Dto;

[Serializable]
public class LimitBillColumnConfigCopyInput
{
    public int EID { get; set; }
    public string EFullName { get; set; }
    public List<int> Details { get; set; }
}
