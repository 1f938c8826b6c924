using TelriDor.VelraLia.Dto.Output.LegWork;

namespace TelriDor.VelraLia.Dto.Input.LegWork
{
    /// <summary>
    /// Photo report request; the user, partner and image type IDs are strings separated by
    /// semicolons.
    /// </summary>
    public class GetImageReportModel: PubReqDataModel
    {
        /// <summary>
        /// 用户ID组（‘;’分隔）
        /// </summary>
        public string UserIDs { get; set; }

        /// <summary>
        /// 往来单位内码组（‘;’分隔）
        /// </summary>
        public string BTypeIDs { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public string BeginDate { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 影像类型ID(‘;’分隔)
        /// </summary>
        public string ImageTypeID { get; set; }

        /// <summary>
        /// 分页
        /// </summary>
        public string Page { get; set; }
    }
}
