/*
 * Shared pieces for bill import: an empty BillCommon class, fixed defaults in DefaultNumberValue,
 * and ATypeDetailEntity, a field-only carrier for a mall member-card payment line with amounts,
 * card identifiers, trade number and pay and bill types.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using System;
using System.Web;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Common
{
    /// <summary>
    /// 单据公共方法
    /// </summary>
    public class BillCommon
    {
    }

    /// <summary>
    /// Static readonly fields are built once, on first use of the type, so every reader shares the
    /// same values.
    /// </summary>
    public static class DefaultNumberValue
    {
        public static readonly Decimal PI = new decimal(-1788589710, 1997739674, 3871, true, 22);
        public static readonly DateTime MiniDateTime = new DateTime(1900, 1, 1);//数据库及其时间使用此值做最值判断
    }

    /// <summary>
    /// 商城会员卡赋值类
    /// </summary>
    public class ATypeDetailEntity
    {
        public int AID;
        public string AFullName;
        public decimal Total;
        public decimal NTotalInMoney;
        public string VipCardId;
        public decimal VipTotal;
        public string VipCardCode;
        public string Comment;
        public string TradeNo;
        public int PayType;
        public int BillType;
    }
}
