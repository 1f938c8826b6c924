using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using System;
using System.Collections.Generic;
using TelriDor;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 选择优惠信息(价格组管理)
    /// </summary>
    [Serializable]
    public class BillPreferenceMoneyPageParam : PageBaseParams
    {
        #region 构造
        /// <summary>
        /// Defaults the operator to the session employee and the filter to empty, so Mode starts as
        /// empty.
        /// </summary>
        public BillPreferenceMoneyPageParam()
        {
            this.OperatorId = SessionManager.EID;
            this.Filter = string.Empty;
        }
        #endregion

        /// <summary>
        /// 操作人员工ID
        /// </summary>
        public int OperatorId { get; set; }
        /// <summary>
        /// 筛选的字符串信息
        /// </summary>
        public string Filter { get; set; }
        /// <summary>
        /// 支付的类别类型
        /// </summary>
        public int PreType { get; set; }
        /// <summary>
        /// 筛选的条件类型
        /// 类似  fullname 或 usercode 或='' (全名和编码模糊查询)
        /// </summary>
        public string Mode
        {
            // Computed from Filter: any text gives "FullNameOrUserCode", and empty or null gives
            // "" (no name/code mode).
            get
            {
                if (this.Filter.IsNotNullOrEmpty())
                {
                    return "FullNameOrUserCode";
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        /// <summary>
        /// 是否设置只读 1只读
        /// </summary>
        public int IsReadOnly { get; set; }
        /// <summary>
        /// 结算方式  判断是否显示全部结算方式  1全部
        /// </summary>
        public int ifAtypeAll { get; set; }
        /// <summary>
        /// 是否需要查询促销活动 0不查询 1查询
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 客户ID
        /// </summary>
        public int Cid { get; set; }
        /// <summary>
        /// 配送点ID
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 单据状态  1制单2审核3结单9作废...
        /// </summary>
        public int BillState { get; set; }
        /// <summary>
        /// Passed from the client; not read in the code shown.
        /// </summary>
        public bool IsBaseCid { get; set; }
        /// <summary>
        /// 单据主表ID 单据
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 结算方式信息
        /// </summary>
        public List<HashObject> ATypeInfo { get; set; }

        /// <summary>
        /// 参加促销活动会员ID
        /// </summary>
        public string VipIds { get; set; }
        /// <summary>
        /// 是否订单单据 true：订单
        /// </summary>
        public bool? isOrderBill { get; set; }
        /// <summary>
        ///是否费用单据 true：费用
        /// </summary>
        public bool? isExpenseBill { get; set; }
        /// <summary>
        /// 录入会员输入框
        /// </summary>
        public bool ShowInputVip { get; set; }

        /// <summary>
        /// 优惠后金额(前台计算, 重复点击计算按钮回传过来)
        /// </summary>
        public decimal AfterPreference { get; set; }

        /// <summary>
        /// 订单单据数量折算时,折算之前的总数
        /// </summary>
        public decimal OrderTotalMoney { get; set; }

        /// <summary>
        /// 跳过精准匹配查询
        /// </summary>
        public bool IsSkipExactQuery { get; set; }
        /// <summary>
        /// 是否只读
        /// </summary>
        public bool ReadOnly { get; set; }
        /// <summary>
        /// 是否通过修改按钮打开
        /// </summary>
        public bool startModify { get; set; }
    }
}
