
namespace TelriDor.VelraLia.Dto.Input.BaseInfo
{
    //图片列表
    public class ImageListModel 
    {
        //图片序号
        public string ImageNum { get; set; }
        //图片名称
        public string PicName { get; set; }
        //图片数据
        public string PicData { get; set; }
        //是否默认图片
        public string IsDefault { get; set; }

    }
}
