using Galbenia.AutoMappers;
using System;

namespace TelriDor.Web.Core.PictureManager
{
    /// <summary>
    /// 图片上传返回对象
    /// </summary>
    [Serializable]
    public class PictureResult : ResultInfo
    {
        /// <summary>
        /// 图片ID
        /// </summary>
        public int PicID { get; set; }
    }
}
