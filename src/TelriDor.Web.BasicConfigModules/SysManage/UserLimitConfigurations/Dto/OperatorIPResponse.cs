/*
 * Response shape for a list of operators and their IP addresses. Each OperatorIP entry carries
 * user code, full name, EID and IPAddr, and both classes are marked with LowerCaseKey = true.
 */
using Galbenia.Web.Ajax;
using System.Collections.Generic;
using System.Web;

namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations.Dto
{
    [EntityClass(LowerCaseKey = true)]
    public class OperatorIPResponse
    {
        public List<OperatorIP> Details
        {
            get;
            set;
        }
    }

    [EntityClass(LowerCaseKey = true)]
    public class OperatorIP
    {
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int EID { get; set; }
        public string IPAddr { get; set; }
    }
}
