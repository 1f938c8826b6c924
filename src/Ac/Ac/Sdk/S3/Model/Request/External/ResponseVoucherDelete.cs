using Ac.Model.Attr;

namespace Ac.Sdk.S3.Model.Request.External;

/// <summary>
/// 已删除凭证
/// </summary>
[Serializable]
public class ResponseVoucherDelete
{
    /// <summary>
    /// 已删除凭证Id
    /// </summary>
    public long[] VoucherId
    {
        // Holds only the vouchers actually deleted, which may be fewer than were requested.
        get; set;
    }
}
