using TelriDor.VelraLia.Dto.Enum.Basic;


namespace TelriDor.VelraLia.Dto.Input.BillQuery
{
    /// <summary>
    /// List of call orders. Dates are in yyyy-mm-dd format, and the arrival-date filters apply only
    /// when they have a value.
    /// </summary>
    public class GetOrderCallListInputDto : PubReqDataModel 
    {
        /// <summary>
        /// 单据开始日期
        /// <para>格式:yyyy-mm-dd</para>
        /// </summary>
        public string BeginDate { get; set; }
        /// <summary>
        /// 单据结束日期
        /// <para>格式:yyyy-mm-dd</para>
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 到货日期（到货日期单款(开始)有值时进行筛选）
        /// </summary>
        public string ArriveBeginDate { get; set; }
        /// <summary>
        /// 到货日期（到货日期单款(结束)有值时进行筛选）
        /// </summary>
        public string ArriveEndDate { get; set; }
        /// <summary>
        /// 0-操作员对应的呼单,1-自身及下级账户对应的呼单,2-自身账户对应的呼单,3-下级账户对应的呼单,4-司机
        /// </summary>
        public string OrderCallType { get; set; }
        /// <summary>
        /// 单据类型ID集合
        /// <para>表示查询单据时,按照哪些单据类型查询</para>
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public BillTypeToId BillType { get; set; }

        /// <summary>
        /// 客商归属客户ID
        /// </summary>
        public string CID { get; set; }
        /// <summary>
        /// 经办员工ID
        /// </summary>
        public string STypeID { get; set; }
        /// <summary>
        /// 交易客户ID
        /// </summary>
        public string DealBTypeID { get; set; }
        /// <summary>
        /// 出货仓库ID
        /// </summary>
        public string KTypeID { get; set; }
        /// <summary>
        /// 对应店铺ID
        /// </summary>
        public string ETypeID { get; set; }
        /// <summary>
        ///  部门ID
        /// </summary>
        public string DTypeID { get; set; }
        /// <summary>
        /// 商品类型ID集合
        /// <para>查询带该组商品明细的单据,支持多个商品ID</para>
        /// </summary>
        public string PTypeIDs { get; set; }
        /// <summary>
        /// 单据编码
        /// <para>精确定位单据</para>
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 说明列值
        /// <para>模糊查询表头说明列与表身里说明列</para>
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注列值
        /// <para>模糊查询表头备注列与表身里备注列</para>
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 综合搜索查询值
        /// <para>表头开单经手人名称,表头经办员工名称,表头往来对象名称,表头交易客户名称,表头往来对象联系人,表身里的换货入库品名称,表身里的换货出库品名称)</para>
        /// </summary>
        public string SearchValue { get; set; }

        /// <summary>
        /// 排序方式
        /// </summary>
        public string SortParam { get; set; }

        /// <summary>
        /// 正序倒序
        /// </summary>
        public string SortType { get; set; }
        /// <summary>
        /// 页数
        /// </summary>
        public string Page { get; set; }
    }
}
