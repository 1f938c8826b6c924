using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;


namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 明细数据选择窗
    /// </summary>
    [Serializable]
    public class SelectOtherBillDetailsPageParam : SelectBillPageBaseParams
    {
        /// <summary>
        /// 初始化窗体查询参数
        /// </summary>
        public SelectOtherBillDetailsPageParam()
        {
            // The operator defaults to the current session's EID at construction; a caller that
            // sets OperatorId afterwards overrides it, so the selector filters by whoever opened
            // it unless told otherwise.
            OperatorId = SessionManager.EID;
        }
        #region 参数重写

        /// <summary>
        /// 操作员
        /// </summary>
        public int OperatorId { get; set; }

        /// <summary>
        /// 明细类型
        /// </summary>
        public int billtype { get; set; }

        /// <summary>
        /// 源单据
        /// </summary>
        public int SourceBillType { get; set; }

        /// <summary>
        /// 源单单据状态
        /// </summary>
        public string billState { get; set; }

        /// <summary>
        /// 商家
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 采购代表或销售代表
        /// </summary>
        public string DealBIDs { get; set; }

        /// <summary>
        /// 客户
        /// </summary>
        public string BIDs { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public string DIDs { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public string EIDs { get; set; }

        /// <summary>
        /// 款项往来科目
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 核算人筛选
        /// </summary>
        public string CheckEIDs { get; set; }

        /// <summary>
        /// 常用备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 是否需要汇总
        /// </summary>
        public bool IsSumproduct { get; set; }

        /// <summary>
        /// 是挂件进来
        /// </summary>
        public bool SingeGrid { get; set; }

        /// <summary>
        /// 头表导入参考价格
        /// </summary>
        public bool Isimportprice { get; set; }

        #endregion
    }
}
