namespace TelriDor
{
    /// <summary>
    /// Asterisk holds 'ж', not '*'. Asterisk, NChar and RChar are Cyrillic letters outside ASCII,
    /// so an ASCII-only column or encoding loses them.
    /// </summary>
    public static class SpecialCharacters
    {
        /// <summary>
        /// 特殊字符 “ж”，表示数据处于未启用状态。
        /// </summary>
        public const char Asterisk ='ж';           // ASCII Code = 1078
        /// <summary>
        /// 特殊字符 “и”，表示数据处于 NORMAL（正常）状态。
        /// </summary>
        public const char NChar ='и';        // ASCII Code = 1080
        /// <summary>
        /// 特殊字符 “я”，表示数据处于 RECYCLE（回收站）状态。
        /// </summary>
        public const char RChar ='я';        // ASCII Code = 1103
        /// <summary>
        /// 特殊字符 “_”，下划线。
        /// </summary>
        public const char Underline ='_';
        public const char LChar ='|';
        /// <summary>
        /// 邮箱符号@
        /// </summary>
        public const char EmailChar ='@';
    }
}
