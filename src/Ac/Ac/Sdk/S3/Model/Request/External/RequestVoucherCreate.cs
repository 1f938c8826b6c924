using Ac.Model.Attr;
using Ac.Model.System;

namespace Ac.Sdk.S3.Model.Request.External;

/// <summary>
/// 凭证新增请求类
/// </summary>
[Serializable]
public class RequestVoucherCreate : VoucherHead
{
    /// <summary>
    /// 附件信息
    /// </summary>
    public Attach[] AttachDetails { get; set; }

    /// <summary>
    /// 凭证分录
    /// </summary>
    public VoucherItem[] ItemDetails { get; set; }
}

/// <summary>
/// 附件信息
/// </summary>
[Serializable]
public class Attach
{
    /// <summary>
    /// 附件名称
    /// </summary>
    [ApiColumn(true)]
    public string Name { get; set; }

    /// <summary>
    /// 附件内容
    /// </summary>
    [ApiColumn(true)]
    public byte[] Content { get; set; }

    /// <summary>
    /// 材料描述
    /// </summary>
    public string Comment { get; set; }
}
