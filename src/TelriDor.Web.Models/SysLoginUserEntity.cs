namespace TelriDor.Web.Models
{
    /// <summary>
    /// A plain carrier of login-user fields, with no validation and no behaviour of its own.
    /// </summary>
    public class SysLoginUserEntity
    {
        public int EID { get; set; }

        public bool IsSys { get; set; }

        /// <summary>
        /// 登录名
        /// </summary>
        public string UserCode { get; set; }


        /// <summary>
        /// 管理员姓名
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 登录次数
        /// </summary>
        public int LogNum { get; set; }

        /// <summary>
        /// Kept as a string, unlike the integer EID.
        /// </summary>
        public string TypeId { get; set; }
    }
}
