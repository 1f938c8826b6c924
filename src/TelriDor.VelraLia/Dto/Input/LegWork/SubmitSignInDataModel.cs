using System.Collections.Generic;
using TelriDor.VelraLia.Dto.Enum.LegWork;


namespace TelriDor.VelraLia.Dto.Input.LegWork
{
    /// <summary>
    /// 上下班实时签到请求数据DTO
    /// </summary>
    public class SubmitSignInDataModel: PubReqDataModel
    {
        /// <summary>
        /// Sign-in bill ID; kept as a string like every other field here so the JSON binds whatever
        /// text the client sends.
        /// </summary>
        public string BillID { get; set; }

        public string BID { get; set; }

        public string Address { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// 拍照数量
        /// </summary>
        public string ImageCount { get; set; }
        /// <summary>
        /// Location list for the sign-in; it may carry several points, each tagged with a
        /// LocationTagEnum value.
        /// </summary>
        public List<LocationData> LocationData { get; set; }
        /// <summary>
        /// Photos taken at sign-in; ImageCount is a separate string and nothing here forces it to
        /// match the length of this list.
        /// </summary>
        public List<ImageData> ImageList { get; set; }
    }
    /// <summary>
    /// One location fix. Longitude, latitude and accuracy are strings, so the coordinate system
    /// named by RALVORIAMode decides how they are read.
    /// </summary>
    public class LocationData
    {
        /// <summary>
        /// 坐标系类型  1:外国坐标系  2:国内火星坐标系  3:百度坐标系
        /// </summary>
        public string RALVORIAMode { get; set; }

        /// <summary>
        /// Without a converter attribute, Newtonsoft.Json writes this enum as its number, not its
        /// name.
        /// </summary>
        public LocationTagEnum LocationTag { get; set; }

        public string Longitude { get; set; }
        public string Latitude { get; set; }
        /// <summary>
        /// 精准度
        /// </summary>
        public string Accuracy { get; set; }
    }
    /// <summary>
    /// One photo carried as Base64 text, so the request grows by about a third over the raw image
    /// bytes.
    /// </summary>
    public class ImageData
    {
        /// <summary>
        /// 图片类型
        /// </summary>
        public string ImageTypeID { get; set; }

        public string ImageTime { get; set; }

        /// <summary>
        /// 排序序号
        /// </summary>
        public string SortNum { get; set; }

        /// <summary>
        /// 图片Base64值
        /// </summary>
        public string ImageBase64 { get; set; }

        /// <summary>
        /// 图片备注
        /// </summary>
        public string Comment { get; set; }
    }
}
