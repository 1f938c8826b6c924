using Ac.Model.System.ExcelNew;

namespace Ac.IBusiness.Import
{
    /// <summary>
    /// 导入接口
    /// </summary>
    public interface IImportNewService
    {
        /// <summary>
        /// 导入接口
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        ObjResult<bool> Import(ExcelPreviewConfigDto par);
    }
}
