/*
 * Every constant's value is exactly its own identifier, including the lowercase-first ones such as
 * isExport, showok and integalReadOnly. Renaming a constant keeps the key the templates look up,
 * but changing its string value changes that key.
 */
namespace TelriDor.Web.VipModules.UI
{
    /// <summary>
    /// The keys under which the bill pages put their values into the page context and their limit
    /// settings into the limit list (the names the page templates read, as the core bill pages write them)
    /// </summary>
    public static class KeyConst
    {
        /// <summary>
        /// The constants are listed alphabetically, ignoring case, which is why lowercase and
        /// uppercase names are interleaved.
        /// </summary>
        public const string Bill = "Bill";
        public const string CloseVisible = "CloseVisible";
        public const string GridReadOnly = "GridReadOnly";
        public const string IfChangeEmployee = "IfChangeEmployee";
        public const string IfDoubleUnit = "IfDoubleUnit";
        public const string IfMultiCode = "IfMultiCode";
        public const string IfUseCargoSpace = "IfUseCargoSpace";
        public const string IfUseGoodsNumber = "IfUseGoodsNumber";
        public const string IfUseMulKtype = "IfUseMulKtype";
        public const string IfUseProduceDate = "IfUseProduceDate";
        public const string IfUserFreeCustom = "IfUserFreeCustom";
        public const string IfUseSerial = "IfUseSerial";
        public const string IfUseValidDate = "IfUseValidDate";
        public const string integalReadOnly = "integalReadOnly";
        public const string IsAccountQtyVisible = "IsAccountQtyVisible";
        public const string isExport = "isExport";
        public const string IsMngSerial = "IsMngSerial";
        public const string IsPass = "IsPass";
        public const string isPrint = "isPrint";
        public const string IsUserTransport = "IsUserTransport";
        /// <summary>
        /// LIMIT_BILL_UPLOADFILES is the only key written in the upper-case LIMIT_ style.
        /// </summary>
        public const string LIMIT_BILL_UPLOADFILES = "LIMIT_BILL_UPLOADFILES";
        /// <summary>
        /// The LimitSetting_ entries share one prefix followed by an operation name: BILL, DELETE,
        /// EXPORT, LOAD, MODIFY, PASS, PRINT or VIEW.
        /// </summary>
        public const string LimitSetting_BILL = "LimitSetting_BILL";
        public const string LimitSetting_DELETE = "LimitSetting_DELETE";
        public const string LimitSetting_EXPORT = "LimitSetting_EXPORT";
        public const string LimitSetting_LOAD = "LimitSetting_LOAD";
        public const string LimitSetting_MODIFY = "LimitSetting_MODIFY";
        public const string LimitSetting_PASS = "LimitSetting_PASS";
        public const string LimitSetting_PRINT = "LimitSetting_PRINT";
        public const string LimitSetting_VIEW = "LimitSetting_VIEW";
        public const string MultiSelect = "MultiSelect";
        public const string QtyVisible = "QtyVisible";
        public const string QueryAtypeVisible = "QueryAtypeVisible";
        public const string RemarkReadOnly = "RemarkReadOnly";
        public const string SerialDropDown = "SerialDropDown";
        public const string SerialPrintVisible = "SerialPrintVisible";
        public const string ShowGridComment = "ShowGridComment";
        public const string showok = "showok";
        public const string ShowPrintOrder = "ShowPrintOrder";
        public const string showStype = "showStype";
        public const string ShowWarehouseoutday = "ShowWarehouseoutday";
    }
}
