using System.Collections.Generic;
using TelriDor.VelraLia.Dto.Output.LegWork;

namespace TelriDor.VelraLia.Dto.Output.BaseInfo
{
    /// <summary>
    /// 商业伙伴最后访问数据体
    /// </summary>
    public class GetBTypeVisitDataListResModel
    {
        /// <summary>
        /// Visit count is a string and is kept apart from the body rows themselves.
        /// </summary>
        public string VisitCount { get; set; }
        /// <summary>
        /// Rows of visit records for the partner; the list may be null when nothing was set.
        /// </summary>
        public List<GetBTypeVisitDataBodyList> BodyList { get; set; }
    }

    /// <summary>
    /// One visit row; sign-in and sign-out each carry their own time, position and comment, and the
    /// sign-out fields belong to the same visit.
    /// </summary>
    public class GetBTypeVisitDataBodyList
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        public string BillID { get; set; }

         /// <summary>
        /// 用户ID
        /// </summary>
        public string UserID { get; set; }

        /// <summary>
        /// 用户编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 用户名称
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 考勤时间
        /// </summary>
        public string SignTime { get; set; }
        
        /// <summary>
        /// 经度
        /// </summary>
        public string Longitude { get; set; }

        /// <summary>
        /// 纬度
        /// </summary>
        public string Latitude { get; set; }

        /// <summary>
        /// 精度
        /// </summary>
        public string Accuracy { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 签到说明
        /// </summary>
        public string Comment { get; set; }
        
        /// <summary>
        /// 影像数量
        /// </summary>
        public string ImageCount { get; set; }

        /// <summary>
        /// 签退时间
        /// </summary>
        public string SignOutTime { get; set; }

        /// <summary>
        /// 签退经度
        /// </summary>
        public string SignOutLongitude { get; set; }

        /// <summary>
        /// 签退纬度
        /// </summary>
        public string SignOutLatitude { get; set; }

        /// <summary>
        /// 签退精度
        /// </summary>
        public string SignOutAccuracy { get; set; }

        /// <summary>
        /// 签退地址
        /// </summary>
        public string SignOutAddress { get; set; }

        /// <summary>
        /// 签退说明
        /// </summary>
        public string SignOutComment { get; set; }

        /// <summary>
        /// 停留时长 
        /// </summary>
        public string StayTime { get; set; }

        /// <summary>
        /// 图片集合
        /// </summary>
        public IList<LegWorkImageModel> ImageDataList { get; set; }
    }
}
