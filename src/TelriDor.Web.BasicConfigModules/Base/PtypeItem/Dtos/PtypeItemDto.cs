namespace TelriDor.Web.BasicConfigModules.Base.PtypeItem.Dtos
{
    /// <summary>
    /// ReferenceItemID holds the ids of the combined items, joined by 'я'.
    /// </summary>
    public class PtypeItemDto
    {
        /// <summary>
        /// 物品ID
        /// </summary>
        public int ItemId { get; set; }

        /// <summary>
        /// 物品类别ID
        /// </summary>
        public int ItemTypeId { get; set; }

        /// <summary>
        /// 物品编号
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 物品名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 是否组合
        /// </summary>
        public int IsCombined { get; set; }

        /// <summary>
        /// 关联物品ID
        /// </summary>
        public string ReferenceItemID { get; set; }
    }
}
