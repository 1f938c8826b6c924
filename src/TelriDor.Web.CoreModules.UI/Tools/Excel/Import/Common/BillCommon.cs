using TelriDor;
using TelriDor.Web.CoreModules.Application.Basic.Domain.SystemSet;
using TelriDor.Web.CoreModules.UI.Tools.ImportExport;
using TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process;
using TelriDor.Web.FrameWorks.Dependency;
using Galbenia.Web.Script;
using Castle.Core.Internal;
using System;
using System.CodeDom;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Common
{
    public class BillCommon
    {
    }

    /// <summary>
    /// 导入默认值
    /// </summary>
    public static class DefaultNumberValue
    {
        /// <summary>
        /// 默认值
        /// </summary>
        public static readonly decimal PI = -7.1415926535897932384626M;

        /// <summary>
        /// 默认日期
        /// </summary>
        public static readonly DateTime MiniDateTime = new DateTime(1900, 1, 1);
    }

    /// <summary>
    /// 账户交易明细
    /// </summary>
    public class ATypeDetailEntity
    {
        /// <summary>
        /// 账户编码
        /// </summary>
        public int AID;

        /// <summary>
        /// 账户名称
        /// </summary>
        public string AFullName;

        /// <summary>
        /// 总
        /// </summary>
        public decimal Total;

        /// <summary>
        /// 实付金额
        /// </summary>
        public decimal NTotalInMoney;

        /// <summary>
        /// 会员ID
        /// </summary>
        public string VipCardId;

        /// <summary>
        /// 会员卡余额
        /// </summary>
        public decimal VipTotal;

        /// <summary>
        /// 会员编码
        /// </summary>
        public string VipCardCode;

        /// <summary>
        /// 消费时的备注
        /// </summary>
        public string Comment;

        /// <summary>
        /// 流水号
        /// </summary>
        public string TradeNo;

        /// <summary>
        /// 支付方式(进货使用)
        /// </summary>
        public int PayType;

        /// <summary>
        /// 默认为 0  营业外收支 1，优惠金额，2，找零金额，3，退款
        /// </summary>
        public int BillType;
    }
}
