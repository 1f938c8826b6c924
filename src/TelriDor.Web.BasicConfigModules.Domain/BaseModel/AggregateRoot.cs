/*
 * Abstract base that gives each aggregate root an integer Id.
 */
namespace TelriDor.Web.BasicConfigModules.Domain.BaseModel
{
    /// <summary>
    /// 聚合根
    /// </summary>
    public abstract class AggregateRoot : IEntity, IModel
    {
        public int Id { get; set; }
    }
}
