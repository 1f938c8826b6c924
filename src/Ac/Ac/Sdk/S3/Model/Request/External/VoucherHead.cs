using Ac.Model.Attr;

namespace Ac.Sdk.S3.Model.Request.External;

/// <summary>
/// 凭证头
/// </summary>
[Serializable]
public class VoucherHead
{
    /// <summary>
    /// 凭证日期；为使用凭证日期的相关权限进行校验
    /// </summary>
    [ApiColumn(true)]
    public DateTime BillDate
    {
        // Required; permission checks use this date.
        get; set;
    }

    /// <summary>
    /// K3回写TypeNo凭证字：调拨单(JCTTAL)、其他入库单(JCRKTZ)、其他出库单(JCRKTZ)    <br/>
    /// </summary>
    [ApiColumn(true)]
    public int Type
    {
        get; set;
    }

    /// <summary>
    /// 凭证号
    /// </summary>
    public int VoucherNo
    {
        get; set;
    }

    /// <summary>
    /// 摘要
    /// </summary>
    public string Comment
    {
        get; set;
    }

    /// <summary>
    /// 操作人ID
    /// </summary>
    public int CreateId
    {
        get; set;
    }
}
