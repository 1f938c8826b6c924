using TelriDor.VelraLia.Dto.Enum.Basic;


namespace TelriDor.VelraLia.Dto.Input.BillAudit
{
    /// <summary>
    /// With QueryMode 0, SID limits the query; with 1, no SID is sent and the search covers
    /// everything.
    /// </summary>
    public class GetAuditBillReqData: PubReqDataModel
    {
        /// <summary>
        /// 查询方式(0:传入SID专属查询方式（基于UAS定义的工作对象ID）,1:不传入SID全面查询方式（不基于UAS定义的工作对象ID）)
        /// </summary>
        public string QueryMode { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        public string BeginDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public BillTypeToId BillType { get; set; }

        /// <summary>
        /// 制单经手人员工
        /// </summary>
        public string SID { get; set; }

        /// <summary>
        /// 经办员工ID
        /// </summary>
        public string ETypeID { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public string DTypeID { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 搜索查询值（Explain单据摘要，Comment备注，BTypeName往来对象名称，DealBTypeName交易客户名称）
        /// </summary>
        public string SearchValue { get; set; }

        /// <summary>
        /// 排序参数
        /// </summary>
        public string SortParam { get; set; }

        /// <summary>
        /// 排序方式(desc倒序;asc正序)
        /// </summary>
        public string SortType { get; set; }

        /// <summary>
        /// 页数
        /// </summary>
        public string Page { get; set; }


    }
}
