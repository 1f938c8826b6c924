namespace TelriDor.VelraLia.Invoker.System.Domain
{
    /// <summary>
    /// 移动端登录用户的登录时间段 (Sys_LoginUserTimeSet)
    /// </summary>
    public class TB_LoginUserTimeSet_Entity
    {
        /// <summary>
        /// 时间段设置的内码, 未设置时为空
        /// </summary>
        public int? _ID { get; set; }

        /// <summary>
        /// 允许登录的开始时间
        /// </summary>
        public string StartTime { get; set; }

        /// <summary>
        /// 允许登录的结束时间
        /// </summary>
        public string EndTime { get; set; }

        /// <summary>
        /// 各星期是否允许登录 (1 允许)
        /// </summary>
        public int? Sun { get; set; }
        public int? Mon { get; set; }
        public int? Tue { get; set; }
        public int? Wed { get; set; }
        public int? Thu { get; set; }
        public int? Fri { get; set; }
        public int? Sat { get; set; }

        /// <summary>
        /// 按星期名称(Sun...Sat)取其是否允许登录的值
        /// </summary>
        public int? GetIntValue(string day)
        {
            return GetType().GetProperty(day)?.GetValue(this) as int?;
        }
    }
}
