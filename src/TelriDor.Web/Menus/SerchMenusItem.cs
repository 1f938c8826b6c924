namespace TelriDor.Web.Menus
{
    /// <summary>
    /// Search result entry for a menu; every field but OpenType is a string and may be left null.
    /// </summary>
    public class SerchMenusItem : TelriDor.IEntity, TelriDor.IModel

    {
        /// <summary>
        /// 中文名
        /// </summary>
        public string title { get; set; }


        /// <summary>
        /// URL
        /// </summary>
        public string MenuUrl { get; set; }

        /// <summary>
        /// 觸發的事件
        /// </summary>
        public string MenuName { get; set; }

        /// <summary>
        /// 菜单ID
        /// </summary>
        public string MenuID { get; set; }

        /// <summary>
        /// 菜单打开方式
        /// </summary>
        public int OpenType { get; set; }

        /// <summary>
        /// 菜單來源
        /// </summary>
        public string MenuSource { get; set; }
    }
}
