namespace TelriDor.Web.CommonModules.Selectors.Columns
{
    /// <summary>
    /// 常量项
    /// </summary>
    public static class ConstantsItem
    {
        /// <summary>
        /// 版本 as ApplicationSetting.GetEdition() answers it
        /// </summary>
        public static class ErpEdition
        {
            /// <summary>
            /// the edition the other batch selectors compare with "6"
            /// </summary>
            public const string OEM = "6";
        }
    }
}
