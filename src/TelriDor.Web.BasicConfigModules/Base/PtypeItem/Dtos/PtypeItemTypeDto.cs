namespace TelriDor.Web.BasicConfigModules.Base.PtypeItem.Dtos
{
    /// <summary>
    /// ReferenceItemTypeID holds the ids of the referenced types, joined by 'я'.
    /// </summary>
    public class PtypeItemTypeDto
    {        
        /// <summary>
        /// 名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 是否组合
        /// </summary>
        public int IsCombined { get; set; }

        /// <summary>
        /// 关联物品类别ID
        /// </summary>
        public string ReferenceItemTypeID { get; set; }
    }
}
