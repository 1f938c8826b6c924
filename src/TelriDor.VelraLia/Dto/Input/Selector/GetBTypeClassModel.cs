/*
 * BType class request that carries only the parent key ParID.
 */
namespace TelriDor.VelraLia.Dto.Input.Selector
{
    public class GetBTypeClassModel : PubReqDataModel
    {
        /// <summary>
        /// 上级内码
        /// </summary>
        public string ParID { get; set; }
    }
}
