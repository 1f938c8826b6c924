namespace TelriDor.Web.Config
{
    /// <summary>
    /// 往来单位的设置取值
    /// </summary>
    public static class Customer
    {
        /// <summary>
        /// 内部往来的分支机构关系（UserConfigSetting.innerstypesaleralation）
        /// </summary>
        public enum InnerSType
        {
            /// <summary>
            /// 内部应收的分支机构须在表头分支机构的记账范围内
            /// </summary>
            SellerSupplierBranceCompanyClient = 1
        }
    }
}
