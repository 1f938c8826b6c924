/*
 * Chooses whether base-info lookups during import go by full name or by code.
 */
namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    /// <summary>
    /// 不同的基础资料导入的key值
    /// ByFullName表示用名字查询，ByCode表示用Code查询
    /// </summary>
    public enum BaseInfoCheckerKey
    {
        ByFullName,
        ByCode
    }
}
