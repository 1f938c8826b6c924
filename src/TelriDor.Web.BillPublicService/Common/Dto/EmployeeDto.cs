/*
 * Holds one employee's EID, EFullName and EUserCode, plus DID and SID with their names. Each name
 * is stored independently of its id.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class EmployeeDto
    {
        public int EID { get; set; }
        public string EFullName { get; set; }
        public string EUserCode { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }  
        public string SFullName { get; set; }  
        public int SID { get; set; }

    }
}
