using Ac.Model.Attr;

namespace Ac.Sdk.S3.Model.Request.External;


/// <summary>
/// 批量凭证删除请求参数
/// </summary>
[Serializable]
public class RequestVoucherBatchDelete
{
    /// <summary>
    /// 凭证Id
    /// </summary>
    [ApiColumn(true)]
    public long[] VoucherId
    {
        // Required; each element is one voucher id to delete.
        get; set;
    }
}
