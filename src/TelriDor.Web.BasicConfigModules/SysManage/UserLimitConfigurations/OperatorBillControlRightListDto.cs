/*
 * Flat row shape for one bill-control permission entry of an operator, carrying its column, field,
 * display name, checked and read-only flags, the operator EID, and module, key and report
 * identifiers.
 */
namespace TelriDor.Web.BasicConfigModules.SysManage.UserLimitConfigurations
{
    /// <summary>
    /// 操作员票据控制权限dto
    /// </summary>
    public class OperatorBillControlRightListDto
    {
        public int columnid { get; set; }

        public string field { get; set; }

        public string name { get; set; }

        public bool Checked { get; set; }

        public bool Readonly { get; set; }

        public int EID { get; set; }
        public string configModuleid { get; set; }

        public string keyid { get; set; }
        public string reportname { get; set; }
    }
}
