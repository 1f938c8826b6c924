/*
 * Employee selector request that adds EID to SelectorPublicModel's paging and search defaults.
 */
namespace TelriDor.VelraLia.Dto.Input.Selector
{
    public class GetEmployeeListModel : SelectorPublicModel
    {
        /// <summary>
        /// // 员工ID
        /// </summary>
        public string EID { get; set; }
    }
}
