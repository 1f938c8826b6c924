using System;
using Galbenia;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.MultipleAccount
{
    /// <summary>
    /// LowerCaseKey maps lower-case keys, which matches the lower-case aliases in the queries
    /// below.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public partial class ATypeDetailEntity : IDto
    {
        // 账户ID
        public int AID;
        // 账户类型ID
        public string ATypeID;
        // 账户名称
        public string AFullName;
        // 结算金额
        public decimal Total;
        // 换算后计算金额
        public decimal NTotalInMoney;
        // 原始币初金额
        public decimal TotalInMoney;
        // 现金卡ID
        public int VipId;
        // 现金卡金额
        public decimal VipTotal;
        // 现金卡账户
        public string VipCardCode;
        // 备注
        public string Comment;
        // 批号
        public string TradeNo;
        // 收付款方式(0:未知;1:现金;2:支票;3:汇票;4:现金卡;5:信用卡;6转账汇款;7.银行)
        public int PayType;
        // 单据类型
        public int BillType;
        //父id
        public string ParID { get; set; }
    }
}
