using System;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using System.Collections.Generic;
using TelriDor.Web.Models;
using Galbenia.Web.Script;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
	/// <summary>
	/// Page parameters for the multi-select branch and warehouse dialog used from bills.
	/// </summary>
	[Serializable]
	public class BillMultATypeSelectorPageParam : PageBaseParams
	{
		public BillMultATypeSelectorPageParam()
		{
			// OperatorId is taken from the session when the object is built, so a parameter object
			// built outside a request's session has no reliable operator.
			this.OperatorId = SessionManager.EID;
			// Filter starts as empty rather than null, so Mode yields an empty string until a
			// keyword is set.
			this.Filter = string.Empty;
		}

        public int OperatorId { get; set; }
        public string Filter { get; set; }
        /// <summary>
        /// 0=显示全部，1包含当前操作员关联机构，2下级机构
        /// </summary>
        public int PreType { get; set; }

        public string Mode
        {
            get
            {
                // Mode is derived from Filter and has no setter; a non-empty keyword switches the
                // query to code or name matching.
                return Filter.IsNotNullOrEmpty() ? "FullNameOrUserCode" : string.Empty;
            }
        }

        /// <summary>
        /// 是否单据出入库机构是否不可以编辑,1为只读,0不只读
        /// </summary>
        public int IsReadOnly { get; set; }
        /// <summary>
        /// 出入库机构之一为空时是否需要查询全部
        /// </summary>
        public int ifAtypeAll { get; set; }
        /// <summary>
        /// 销售:1 采购:2
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 往来单位类型
        /// </summary>
        public int Cid { get; set; }
        /// <summary>
        /// 业务单位ID
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 单据状态 -1 新单据 1 草稿 2审核 3 完成 4 异常
        /// </summary>
        public int BillState { get; set; }
        /// <summary>
        /// 是否查客户对供应商
        /// true是客户对供应商
        /// false是供应商对客户
        /// </summary>
        public bool IsBaseCid { get; set; }
        /// <summary>
        /// 单据号，专为查看明细账查询未从其它账簿查看明显账用的
        /// </summary>
        public string BillNumberId { get; set; }

        /// <summary>
        /// 弹窗机构仓库ID和机构仓库对应的虚拟合作伙伴Id
        /// </summary>
        public List<HashObject> ATypeInfo { get; set; }

        /// <summary>
        /// 是否进行model请求拼接动态生成的过滤条件
        /// </summary>
        public string VipIds { get; set; }

        /// <summary>
        /// isOrderBill and isExpenseBill are nullable, so null means the caller did not say, and
        /// that is distinct from false.
        /// </summary>
        public bool? isOrderBill { get; set; }
        /// <summary>
        /// 是否是费用单据
        /// </summary>
        public bool? isExpenseBill { get; set; }

        /// <summary>
        /// 是否是零售开单并展示会员优惠价格
        /// </summary>
        public bool ShowInputVip { get; set; }

        /// <summary>
        /// 优惠后金额
        /// </summary>
        public decimal AfterPreference { get; set; }

        /// <summary>
        /// 订金金额
        /// </summary>
        public decimal OrderTotalMoney { get; set; }

        /// <summary>
        /// 是否跳过精确查询,1:精确查询,0:跳过精确查询
        /// 例：出入库机构仓库，如果精确查询个出一条，而且后台查询条件是 (c.fuserCode like @key or c.fFullName like @key or c.fEntryCode like @key or c.fArea like @key)
        /// 这样的话需要再次匹配，因为车，Area这些都没有精确查询
        /// </summary>
        public bool IsSkipExactQuery { get; set; }

        /// <summary>
        /// 只读状态
        /// </summary>
        public bool ReadOnly { get; set; }

        /// <summary>
        /// 是否开启调价上架时的查询条件盘点暂存
        /// </summary>
        public bool startModify { get; set; }
	}
}
