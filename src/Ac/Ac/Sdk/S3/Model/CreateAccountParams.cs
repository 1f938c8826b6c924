namespace Ac.Sdk.S3.Model;

/// <summary>
/// 新增科目参数
/// </summary>
[Serializable]
public class CreateAccountParams
{
    /// <summary>
    /// 来源科目ID
    /// </summary>
    public int SourceAid
    {
        // Must be 1 or more; the service rejects smaller values before any lookup.
        get; set;
    }
    /// <summary>
    /// 科目全称
    /// </summary>
    public string FullName { get; set; }
    /// <summary>
    /// 科目简称
    /// </summary>
    public string SimpleName
    {
        get; set;
    }
    /// <summary>
    /// 科目拼音码;默认根据科目全称创建
    /// </summary>
    public string PinYinCode
    {
        // When null or blank the service builds the code from FullName.
        get; set;
    }
    /// <summary>
    /// 新增方式
    /// <para>1.同级新增; 2.下级新增</para>
    /// </summary>
    public int CreateMode { get; set; }
}
