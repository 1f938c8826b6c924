/*
 * Department selector request that adds DID to SelectorPublicModel's paging and search defaults.
 */
namespace TelriDor.VelraLia.Dto.Input.Selector
{
    public class GetDepartmentListModel : SelectorPublicModel
    {
        /// <summary>
        /// // 部门ID
        /// </summary>
        public string DID { get; set; }
    }
}
