namespace TelriDor.Web.Manufacture.Core.Domain.Base.BOM.Entity
{
    /// <summary>
    /// 基础业务层_基础管理_BOM类型表
    /// </summary>
    public class BomTypeEntity
    {
        /// <summary>
        /// 自动递增的编码
        /// </summary>
        public int BomTypeId { get; set; }

        /// <summary>
        /// 父类编码（不是父部门的自动递增的ID编码）
        /// </summary>
        public int ParBomTypeId { get; set; }

        /// <summary>
        /// 业务类型编码，比BomType.Id更方便展示
        /// </summary>
        public string Typeid { get; set; }

        /// <summary>
        /// 父类编码，调用方法时，会自动填充赋值
        /// </summary>
        public string ParId { get; set; }

        /// <summary>
        /// 类型级数，从1开始的整数（备注：该字段用于在Grid自变树中展开/收缩的层数）
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// 是否还有下级，仅仅是为了客户端展示，不反映到数据库中来（备注：该字段用于在Grid自变树中展开/收缩图标）
        /// </summary>
        public int SonNum { get; set; }

        /// <summary>
        /// 是否还有下级，仅仅是为了客户端展示，不反映到数据库中来2（备注：该字段用于控制保存时创建的下级节点表数目）
        /// </summary>
        public int SonCount { get; set; }

        /// <summary>
        /// 业务类型名称规格
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 是否系统内置h
        /// </summary>
        public bool IsSys { get; set; }
    }
}
