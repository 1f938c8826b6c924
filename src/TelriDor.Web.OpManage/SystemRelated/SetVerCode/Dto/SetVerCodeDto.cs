/*
 * Declares an empty data class, with no members, for the SetVerCode feature.
 */
namespace TelriDor.Web.OpManage.SystemRelated.SetVerCode.Dto
{
    public class SetVerCodeDto
    {
    }
}
