/*
 * Bit flags naming base-information kinds; each value is a distinct power of two, so kinds combine
 * with bitwise OR.
 */
using System;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    [Flags]
    public enum enumBaseInfoChecker
    {
        /// <summary>
        /// Zero means no kind is set, and HasFlag(None) is true for every value.
        /// </summary>
        None = 0,
        Stype = 1,
        DealBtypeCustomer = 2,
        BtypeCustomer = 4,
        DealBtypeSupply = 8,
        BtypeSupply = 16,
        DealBtype = 32,
        Btype = 64,
        Etype = 128,
        Department = 256,
        Stock = 512,
        Currency = 1024,
        /// <summary>
        /// 本位币在的汇率获取
        /// </summary>
        CurrencyGetStandardMoney = 2048,
        AcAccount = 4096,
        AcAccountWithCurrency = 8192
    }
}
