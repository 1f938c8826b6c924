/*
 * Product selector request in which OtherClass and HasOtherClass default to "1" and "3" when
 * callers leave them unset.
 */
namespace TelriDor.VelraLia.Dto.Input.Selector
{
    public class GetPTypeModel :SelectorPublicModel
    {
        /// <summary>
        /// 查询附属类别的数据
        /// </summary>
        public string OtherClass { get; set; } = "1";
        /// <summary>
        /// 查询是否附属类别的数据
        /// </summary>
        public string HasOtherClass { get; set; } = "3";
    }
}
