/*
 * Unit data request that adds UID to the shared request fields.
 */
namespace TelriDor.VelraLia.Dto.Input.Selector
{
    public class GetUnitDataModel: PubReqDataModel
    {
        /// <summary>
        /// 单位内码
        /// </summary>
        public string UID { get; set; }
    }
}
