/*
 * Response shape for a list of operators and their app MAC addresses. Each OperatorAPP entry
 * carries user code, full name, EID and APPMacAddress, and both classes are marked with
 * LowerCaseKey = true.
 */
using Galbenia.Web.Ajax;
using System.Collections.Generic;
using System.Web;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations.Dto
{
    [EntityClass(LowerCaseKey = true)]
    public class OperatorAPPResponse
    {
        public List<OperatorAPP> Details
        {
            get;
            set;
        }
    }

    [EntityClass(LowerCaseKey = true)]
    public class OperatorAPP
    {
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int EID { get; set; }
        public string APPMacAddress { get; set; }
    }
}
