namespace TelriDor.Web.Core.Import.WholeBillImport
{
    /// <summary>
    /// 整单导入的单据配置: 由 IWholeBillImportManager.Save 交给导入实例(IWholeBillImport.Configuration)
    /// </summary>
    public interface IWholeBillImportConfiguration
    {
    }
}
