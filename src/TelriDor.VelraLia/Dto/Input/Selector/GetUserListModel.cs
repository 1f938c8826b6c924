/*
 * User selector request that adds UserID to SelectorPublicModel's paging and search defaults.
 */
namespace TelriDor.VelraLia.Dto.Input.Selector
{
    public class GetUserListModel : SelectorPublicModel
    {
        public string UserID { get; set; }
    }
}
