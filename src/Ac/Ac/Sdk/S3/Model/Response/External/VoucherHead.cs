namespace Ac.Sdk.S3.Model.Response.External;

/// <summary>
/// 凭证头
/// </summary>
[Serializable]
public class VoucherHead
{
    /// <summary>
    /// 凭证ID
    /// </summary>
    public long Id { get; set; }
    /// <summary>
    /// 凭证日期
    /// </summary>
    public string BillDate { get; set; }
    /// <summary>
    /// 凭证字
    /// </summary>
    public string TypeNo { get; set; }
    /// <summary>
    /// 凭证号
    /// </summary>
    public int VoucherNo { get; set; }
    /// <summary>
    /// 凭证类型
    /// </summary>
    public int Type { get; set; }
    /// <summary>
    /// 凭证状态：0 未审核未作废 1 已审核 2 已过账 3 作废
    /// </summary>
    public int BillState { get; set; }
    /// <summary>
    /// 附件数
    /// </summary>
    public int AttachCount { get; set; }
    /// <summary>
    /// 摘要
    /// </summary>
    public string HeadComment { get; set; }
    /// <summary>
    /// 创建日期
    /// </summary>
    public DateTime CreateDate { get; set; }
    /// <summary>
    /// 审核日期
    /// </summary>
    public DateTime? BookDate { get; set; }
    /// <summary>
    /// 来源类型
    /// </summary>
    public int SourceType { get; set; }
    /// <summary>
    /// 开单人id
    /// </summary>
    public int CreateId { get; set; }
    /// <summary>
    /// 审核人id
    /// </summary>
    public int BookId { get; set; }
    /// <summary>
    /// 经办人用户名
    /// </summary>
    public string CreateName { get; set; }
    /// <summary>
    /// 经办人用户编码
    /// </summary>
    public string CreateCode { get; set; }
    /// <summary>
    /// 审核人用户名
    /// </summary>
    public string BookName { get; set; }
    /// <summary>
    /// 审核人用户编码
    /// </summary>
    public string BookCode { get; set; }
}
