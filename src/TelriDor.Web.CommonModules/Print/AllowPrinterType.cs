namespace TelriDor.Web.CommonModules.Print
{
    /// <summary>
    /// 允许打印机类型
    /// </summary>
    public enum AllowPrinterType
    {
        /// <summary>
        /// 直接打印
        /// </summary>
        DirectPrinter = 0,
        /// <summary>
        /// 弹出确认
        /// </summary>
        ConfirmPrinter = 1,
        /// <summary>
        /// 不允许打印
        /// </summary>
        NotPrinter = 2
    }
}
