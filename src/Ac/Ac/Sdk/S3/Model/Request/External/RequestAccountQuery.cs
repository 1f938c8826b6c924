using Ac.Model.Attr;

namespace Ac.Sdk.S3.Model.Request.External;

/// <summary>
/// 科目查询请求参数
/// </summary>
[Serializable]
public class RequestAccountQuery
{
    /// <summary>
    /// 查询文本
    /// </summary>
    public string Text { get; set; }

    /// <summary>
    /// 是否包含停用科目；默认不包含
    /// </summary>
    public bool IsStop { get; set; }

    /// <summary>
    /// 是否包含父级科目；默认不包含
    /// </summary>
    public bool IsParent { get; set; }
}
