namespace Ac.Sdk.S3.Model.Request;


/// <summary>
/// 系统设置
/// <para>业务域配置变更请求参数</para>
/// </summary>
[Serializable]
public class AcConfigParams
{
    /// <summary>
    /// 启用资产；true=启用、false=关闭
    /// </summary>
    public bool UseAsset { get; set; }

    /// <summary>
    /// 启用出纳；true=启用、false=关闭
    /// </summary>
    public bool UseCashier { get; set; }
}
