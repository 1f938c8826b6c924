namespace TelriDor.VelraLia.Dto.Input.BillQuery
{
    /// <summary>
    /// General bill list. BillTypes is a string set, not the enum. SearchValue ignores bill type,
    /// account status and access scope.
    /// </summary>
    public class GetCommonBillListModel : PubReqDataModel
    {
        /// <summary>
        /// 账户状态，0收款，1付款
        /// </summary>
        public string AccountStatus { get; set; }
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
        /// 单据类型ID集合
        /// <para>表示查询单据时,按照哪些单据类型查询</para>
        /// </summary>
        public string BillTypes { get; set; }
        /// <summary>
        /// 客商归属客户ID
        /// </summary>
        public string CID { get; set; }
        /// <summary>
        /// 经办员工ID
        /// </summary>
        public string STypeID { get; set; }
        /// <summary>
        /// 往来对象ID
        /// </summary>
        public string BTypeID { get; set; }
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
        /// 部门ID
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
        /// <para>查询结果与单据类型、账户状态、用户所能访问的门店/部门/职员无关,即只要有匹配的值,不管是什么类型的单据,都会返回查到的内容.查询范围可能包括以下列:
        //第一范围：单据编码（BillCode表头）；往来对象名称（BTypeName表头)；交易客户名称（DealBTypeName表头）；出库仓库名称（KTypeName）；源单据编码（SourceBillCode表身里）
        // 第二范围：开单经手人名称（STypeName表头)；经办员工名称（私有出货量明细STypeNameP表身里）；往来对象联系人（Linkman表头）
        //第三范围：商品类型名称（PTypeName表身里，仅有请求的单据类型没有商品类型名称时会查询）</para>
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
        /// <summary>
        /// 单据转换来源
        /// </summary>
        public string FromBillType { get; set; }
    }
}
