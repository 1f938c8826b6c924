/*
 * Holds one option value's name together with its user code and base item id.
 */
namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    /// <summary>
    /// 通过options转过来的相同名称的value值和对应的value的userCode一起包装进数据实体
    /// </summary>
    public class ItemData
    {
        public string valueName { get; set; }
        public string valueUserCode { get; set; }
        public int BaseItemID { get; set; }
    }
}
