using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    ///  加载用户自定义搜索的表抬头单据
    /// </summary>
    [System.Serializable]
    public class LoadAllotApplyBillPageParam : SelectBillPageBaseParams
    {
        /// <summary>
        /// 购货单位ID
        /// </summary>
        public string PIDs { get; set; }
        /// <summary>
        /// 制单人ID
        /// </summary>
        public string EID { get; set; }
        /// <summary>
        ///  商家ID
        /// </summary>
        public int? SID { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public string DID { get; set; }
        /// <summary>
        /// 调入仓库ID
        /// </summary>
        public string KInID { get; set; }
        /// <summary>
        /// 调出仓库ID
        /// </summary>
        public string KOutID { get; set; }
        /// <summary>
        /// 订单状态   0生效 1完成  -1 全部
        /// </summary>
        public string OrderStatus { get; set; }

        /// <summary>
        /// 是否审核 1 查询已审核  0 查询未审核  -1全部
        /// </summary>
        public string IfAudit { get; set; }
        /// <summary>
        /// 关于自动编码--单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 单据状态 -1 全部 0=已保存 1=已审核 3=已关闭
        /// </summary>
        public int BillStatus { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 是否期初单据 1是 0否 -1全部
        /// </summary>
        public int IsIni { get; set; }

        /// <summary>
        /// 核算人ID
        /// </summary>
        public string CheckEID { get; set; }

        /// <summary>
        /// 核算人名称
        /// </summary>
        public string CheckEFullname { get; set; }

        /// <summary>
        /// 备注3
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// Extra filter condition text passed through to the query as it stands; when null or
        /// empty, no extra condition is sent.
        /// </summary>
        public string DiyConditon { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; } = "";
    }
}
