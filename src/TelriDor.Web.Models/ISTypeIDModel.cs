/*
 * Carries only an int SID; TableWithKey pairs Bas_SType with key sid.
 */
namespace TelriDor.Web.Models
{
    /// <summary>
    /// 商品实体ID和用户编码协议
    /// </summary>
    public interface ISTypeIDModel : IDto, IModel, IEntity
    {
        int SID { get; set; }
    }
}
