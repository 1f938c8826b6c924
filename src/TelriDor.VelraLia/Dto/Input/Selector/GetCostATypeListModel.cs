/*
 * Cost AType selector request that adds AID to the inherited SelectorPublicModel fields.
 */
namespace TelriDor.VelraLia.Dto.Input.Selector
{
    public class GetCostATypeListModel : SelectorPublicModel
    {
        /// <summary>
        /// // 科目ID
        /// </summary>
        public string AID { get; set; }
    }
}
