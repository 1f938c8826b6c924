/*
 * Income AType selector request that adds AID to SelectorPublicModel's paging and search defaults.
 */
namespace TelriDor.VelraLia.Dto.Input.Selector
{
    public class GetIncomeATypeListModel : SelectorPublicModel
    {
        /// <summary>
        /// // 科目ID
        /// </summary>
        public string AID { get; set; }
    }
}
