/*
 * Image type list request with a SearchValue filter and an integer HasStop flag, plus the shared
 * request fields.
 */
namespace TelriDor.VelraLia.Dto.Input.LegWork
{
    public class GetImageTypeListModel : PubReqDataModel
    {
        /// <summary>
        /// 查询值
        /// </summary>
        public string SearchValue { get; set; }

        /// <summary>
        /// 查询是否停用拍照类型
        /// </summary>
        public int HasStop { get; set; }
    }
}
