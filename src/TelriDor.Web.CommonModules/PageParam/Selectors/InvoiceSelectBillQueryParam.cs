using Galbenia.Web.Ajax;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 选择单据选择窗--参数
    /// </summary>
    [System.Serializable]
    public class InvoiceSelectBillQueryParam
    {
        /// <summary>
        /// 启用日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 启用日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 制单人ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 录单人ID
        /// </summary>
        public int Maker { get; set; }
        
        /// <summary>
        /// 存货
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 商家
        /// </summary>
        public int SID { get; set; }
        
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public string SearchBillType { get; set; }

        /// <summary>
        /// 拼接好的查询类型
        /// </summary>
        public int BillType { get; set; } = 0;

        /// <summary>
        /// 0=已保存 1=已审核 3=已关闭
        /// </summary>
        public string state { get; set; }
        /// <summary>
        /// 往来单位
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 常用备注
        /// </summary>
        public string comment { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string explain { get; set; }
        /// <summary>
        /// 款项往来科目
        /// </summary>
        public int CID { get; set; }
        /// <summary>
        /// 需要开发票的类型 0全部 1 销项票 2进项票
        /// </summary>
        public int InvoiceWay { get; set; }
        /// <summary>
        /// 备注1
        /// </summary>
        public string Remarks { get; set; } = "";

        /// <summary>
        /// 动态条件sql 格式形如@filters 为标识符 业务人员ID=89 and 核算对象ID=29030
        /// </summary>
        public string DiyConditon { get; set; } = "";
    }
}
