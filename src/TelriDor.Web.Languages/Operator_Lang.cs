namespace TelriDor.Web.Languages
{
	/// <summary>
	/// Messages for password verification and password change. The length message states a range of
	/// 6 to 20. Keep it in step with the length check that produces it.
	/// </summary>
	public class Operator_Lang
	{
        /// <summary>
        ///密码验证成功
        /// </summary>
        public const string ModifyPwd__ValiDate_Success = "密码验证成功";

        /// <summary>
        ///密码错误
        /// </summary>
        public const string ModifyPwd__ValiDate_Error = "密码错误";

        /// <summary>
        ///旧密码输入错误
        /// </summary>
        public const string ModifyPwd__Old_ValiDate_Error = "旧密码输入错误";


        /// <summary>
        ///密码位数为6-20位
        /// </summary>
        public const string ModifyPwd__ValiDate_PasswordLength_Error = "密码位数为6-20位";

        /// <summary>
        ///密码修改成功
        /// </summary>
        public const string ModifyPwd__SUCCESS = "密码修改成功";
    }
}
