namespace Ac.Sdk.S3.Model.Response.External;


/// <summary>
/// 凭证查询返回参数
/// </summary>
[Serializable]
public class ResponseVoucherQuery: VoucherHead
{
    /// <summary>
    /// 凭证分录
    /// </summary>
    public VoucherItem[] Details { get; set; }
}

/// <summary>
/// 分页查询使用
/// </summary>
[Serializable]
public class VoucherAllData : VoucherHead
{
    /// <summary>
    /// 分录ID
    /// </summary>
    public long ItemId { get; set; }
    /// <summary>
    /// 科目ID
    /// </summary>
    public int Aid { get; set; }
    /// <summary>
    /// 往来单位核算类id(客户/供应商)
    /// </summary>
    public int Bid { get; set; }
    /// <summary>
    /// 员工核算类id
    /// </summary>
    public int Did { get; set; }
    /// <summary>
    /// 部门核算类id
    /// </summary>
    public int Eid { get; set; }
    /// <summary>
    /// 项目核算类id
    /// </summary>
    public int Pid { get; set; }
    /// <summary>
    /// 币别ID
    /// </summary>
    public int Cid { get; set; }
    /// <summary>
    /// 汇率
    /// </summary>
    public decimal Rate { get; set; }
    /// <summary>
    /// 单位id
    /// </summary>
    public int UnitId { get; set; }
    /// <summary>
    /// 数量
    /// </summary>
    public decimal Qty { get; set; }
    /// <summary>
    /// 单价
    /// </summary>
    public decimal Price { get; set; }
    /// <summary>
    /// 本位币金额借方为正，贷方为负
    /// </summary>
    public decimal Total { get; set; }
    /// <summary>
    /// 本位币金额
    /// </summary>
    public decimal BorrowTotal { get; set; }
    /// <summary>
    /// 本位币贷方金额
    /// </summary>
    public decimal LoanTotal { get; set; }
    /// <summary>
    /// 摘要
    /// </summary>
    public string Comment { get; set; }
    /// <summary>
    /// 科目简称
    /// </summary>
    public string AccountName { get; set; }
    /// <summary>
    /// 科目编码
    /// </summary>
    public string AccountCode { get; set; }
    /// <summary>
    /// 币别简称
    /// </summary>
    public string CurrencyName { get; set; }
    /// <summary>
    /// 币别编码
    /// </summary>
    public string CurrencyCode { get; set; }
    /// <summary>
    /// 单位简称
    /// </summary>
    public string UnitName { get; set; }
    /// <summary>
    /// 单位编码
    /// </summary>
    public string UnitCode { get; set; }
    /// <summary>
    /// 往来单位核算类-名称
    /// </summary>
    public string BtypeName { get; set; }
    /// <summary>
    /// 往来单位核算类-编码
    /// </summary>
    public string BtypeCode { get; set; }
    /// <summary>
    /// 员工核算类-名称
    /// </summary>
    public string DtypeName { get; set; }
    /// <summary>
    /// 员工核算类-编码
    /// </summary>
    public string DtypeCode { get; set; }
    /// <summary>
    /// 部门核算类-名称
    /// </summary>
    public string EtypeName { get; set; }
    /// <summary>
    /// 部门核算类-编码
    /// </summary>
    public string EtypeCode { get; set; }
    /// <summary>
    /// 项目核算类-名称
    /// </summary>
    public string PtypeName { get; set; }
    /// <summary>
    /// 项目核算类-编码
    /// </summary>
    public string PtypeCode { get; set; }
    /// <summary>
    /// 总数量，响应头状态中返回
    /// </summary>
    public int TotalCount { get; set; }

}
