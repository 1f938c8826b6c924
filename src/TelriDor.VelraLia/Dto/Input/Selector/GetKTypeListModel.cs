/*
 * Warehouse selector request: KID and NoContrlInfoLimit, both null unless set, on top of
 * SelectorPublicModel's paging and search defaults.
 */
namespace TelriDor.VelraLia.Dto.Input.Selector
{
    public class GetKTypeListModel : SelectorPublicModel
    {
        /// <summary>
        /// // 仓库ID
        /// </summary>
        public string KID { get; set; }
        /// <summary>
        /// 取消仓管员信息
        /// </summary>
        public string NoContrlInfoLimit { get; set; }
    }
}
