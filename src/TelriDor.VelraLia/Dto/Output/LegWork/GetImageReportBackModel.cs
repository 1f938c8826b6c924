using TelriDor.VelraLia.Dto.Output.BillQuery;
using System.Collections.Generic;

namespace TelriDor.VelraLia.Dto.Output.LegWork
{
    /// <summary>
    /// 外勤管理 返回模型
    /// </summary>
    public class GetImageReportBackModel
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        public string BillID { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public string DataType { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        public string UserID { get; set; }
        /// <summary>
        /// 用户代码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 用户名称
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 往来单位ID
        /// </summary>
        public string BID { get; set; }
        /// <summary>
        /// 往来单位ID
        /// </summary>
        public string BTypeID { get; set; }
        /// <summary>
        /// 往来单位代码
        /// </summary>
        public string BTypeCode { get; set; }
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string BTypeName { get; set; }
        /// <summary>
        /// 位置
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 签退备注
        /// </summary>
        public string SignOutComment { get; set; }

        /// <summary>
        /// Has no initializer, so it is null until filled; callers should check for null before
        /// iterating.
        /// </summary>
        public IList<ImageDataListModel> ImageDataList { get; set; }
    }

    /// <summary>
    /// 外勤图片列表 数据结构
    /// </summary>
    public class ImageDataListModel
    {
        /// <summary>
        /// 图片类型ID
        /// </summary>
        public string ImageTypeID { get; set; }
        /// <summary>
        /// 图片类型代码
        /// </summary>
        public string ImageTypeCode { get; set; }
        /// <summary>
        /// 图片类型名称
        /// </summary>
        public string ImageTypeName { get; set; }
        /// <summary>
        /// 图片地址
        /// </summary>
        public string ImageFiles { get; set; }

        /// <summary>
        /// Carries the owning record's ID, so a flat list of images can be grouped back onto their
        /// parent records by matching BillID.
        /// </summary>
        public string BillID { get; set; }
    }

}
