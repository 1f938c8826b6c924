using Ac.Model.Attr;

namespace Ac.Sdk.S3.Model.Request.External;


/// <summary>
/// 凭证删除请求参数
/// </summary>
[Serializable]
public class RequestVoucherDelete
{
    /// <summary>
    /// 凭证Id
    /// </summary>
    [ApiColumn(true)]
    public long VoucherId
    {
        // Required; an id of 0 names no voucher.
        get; set;
    }
}
