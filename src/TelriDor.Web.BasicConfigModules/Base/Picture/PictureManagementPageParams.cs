/*
 * Carries the fields a picture management page sends, as plain settable properties added to those
 * inherited from PageBaseParams. It holds data only and has no logic of its own. [Serializable]
 * lets the runtime's serializers persist or copy instances.
 */
using TelriDor.Web.Core.PictureManager;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.Picture
{
    [Serializable]
    public class PictureManagementPageParams : PageBaseParams
    {
        public string Name { get; set; }

        /// <summary>
        /// png/jpg/
        /// </summary>
        public string ImgType { get; set; }

        /// <summary>
        /// 图片大小，单位byte
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// 有默认值时，使用默认值
        /// </summary>
        public int FolderID { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// 图片存储类型
        /// </summary>
        public StorageType StorageType { get; set; }

        /// <summary>
        /// Holds several picture IDs together in one string, while PicID below holds a single
        /// integer ID.
        /// </summary>
        public string PicIDs { get; set; }

        public int PicID { get; set; }

        public int PicState { get; set; }
    }
}
