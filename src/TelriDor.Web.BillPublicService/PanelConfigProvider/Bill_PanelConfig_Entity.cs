/*
 * Carries one custom panel setting: a data field with its display name and show order, tied to a
 * bill type, a key and EID.
 */
namespace TelriDor.Web.BillPublicService.PanelConfigProvider
{
    /// <summary>
    /// 自定义面板--实体
    /// </summary>
    public class Bill_PanelConfig_Entity
    {
        public int ID { get; set; }
        public string DataField { get; set; }
        public string DisplayName { get; set; }
        public int ShowOrder { get; set; }
        public int BillType { get; set; }
        public string KeyID { get; set; }
        public int EID { get; set; }
        public System.DateTime CreateDate { get; set; }
        /// <summary>
        /// Defaults to -1, not 0, until set.
        /// </summary>
        public int IsVisible { get; set; } = -1;
        public bool IsLineFeed { get; set; }
    }
}
