/*
 * Request model carrying an external database name on top of PubReqDataModel.
 */
namespace TelriDor.VelraLia.Dto.Input.BaseInfo
{
    public class GetActivedModel: PubReqDataModel
    {

        /// <summary>
        /// 外部库名称
        /// </summary>
        public string MasterDBName { get; set; }
    }
}
