/*
 * Base class for entities that carry an overridable ID of type TPrimaryKey.
 */
namespace TelriDor
{
    public abstract class EntityOfTPrimaryKey<TPrimaryKey> : IEntityOfTPrimaryKey<TPrimaryKey>
    {
        /// <summary>
        /// 获取或设置表中与实体类中对应的 主键字段
        /// </summary>
        public virtual TPrimaryKey ID { get; set; }
    }
}
