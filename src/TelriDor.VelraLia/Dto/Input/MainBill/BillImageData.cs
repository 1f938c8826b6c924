/*
 * One image attached to a bill being submitted. AppBillID ties it to the bill, RowNum orders it,
 * and ImageType tells bill images (0) from avatar images (1). The picture itself travels as a
 * Base64 string with an optional comment.
 */
namespace TelriDor.VelraLia.Dto.Input.MainBill
{
    public class BillImageData
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        public string AppBillID
        {
            get;
            set;
        }

        /// <summary>
        /// 图片类型(0:单据图片,1:头像图片)
        /// </summary>
        public string ImageType
        {
            get;
            set;
        }

        /// <summary>
        /// 行序号
        /// </summary>
        public string RowNum
        {
            get;
            set;
        }

        /// <summary>
        /// 图片Base64格式数据
        /// </summary>
        public string ImageBase64
        {
            get;
            set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment
        {
            get;
            set;
        }

    }
}
