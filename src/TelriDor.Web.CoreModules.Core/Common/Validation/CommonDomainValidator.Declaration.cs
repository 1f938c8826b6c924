namespace TelriDor.Web.CoreModules.Core.Common.Validation
{
    /// <summary>
    /// 通用域验证器
    /// </summary>
    public partial class CommonDomainValidator
    {
    }
}
