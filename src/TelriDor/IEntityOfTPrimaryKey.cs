namespace TelriDor
{
    ///<summary>
    /// 带主键实体
    ///</summary>
    public interface IEntityOfTPrimaryKey<TPrimaryKey> : IEntity
    {
        /// <summary>
        /// 获取或设置表中与实体类中对应的 主键字段
        /// </summary>
        TPrimaryKey ID { get; set; }
    }
}
