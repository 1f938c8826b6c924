/*
 * Plain data carriers with no logic: AppLoginDto holds the phone, password, uguid and eid sent by
 * an app login, LoginDto mirrors an administrator account row, and CompanyQueryDto holds the
 * identifiers and name used to look up a company.
 */
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.OpManage.Login.Dto
{
    /// <summary>
    /// App登录Dto
    /// </summary>
    public class AppLoginDto
    {
        public string password { get; set; }
        public string phone { get; set; }
        public string uguid { get; set; }
        public int eid { get; set; }
    }

    public class LoginDto
    {
        public int ID { get; set; }
        public string UserName { get; set; }
        public string Pwd { get; set; }
        /// <summary>
        /// Held as a string here, while the password service reads the logincount column as an int.
        /// </summary>
        public string LoginCount { get; set; }
        public int CompanyID { get; set; }
    }
    /// <summary>
    /// 公司查询Dto
    /// </summary>
    public class CompanyQueryDto
    {
        public int CompanyID { get; set; }
        public string YunCID { get; set; }
        public string YunServerID { get; set; }
        public string CompanyName { get; set; }
    }
}
