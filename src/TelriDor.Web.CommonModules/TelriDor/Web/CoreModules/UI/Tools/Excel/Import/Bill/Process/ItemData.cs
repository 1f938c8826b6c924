/*
 * Carries one data item: a name, a user code and an integer base item ID, with no behaviour.
 */
namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    /// <summary>
    /// 数据内容
    /// </summary>
    public class ItemData
    {
        public string valueName { get; set; }
        public string valueUserCode { get; set; }

        public int BaseItemID { get; set; }
    }
}
