using Galbenia.Web.Ajax;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    /// <summary>
    /// 字段自定义实体类
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class BillHeaderDiyDto
    {
        /// <summary>
        /// 字段key
        /// </summary>
        public string DataFiled { get; set; }

        /// <summary>
        /// 字段类型
        /// </summary>
        public int DataTypeId { get; set; }

        /// <summary>
        /// 显示名称
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// 是否允许用户自定义
        /// </summary>
        public bool IsVisible { get; set; }
 
        /// <summary>
        /// 字段显示
        /// </summary>
        public bool IsDisplay { get; set; }

        /// <summary>
        /// 字段必填性
        /// </summary>
        public bool IsRequired { get; set; }
        
        /// <summary>
        /// 基本设置信息
        /// </summary>
        public string BaseInfo { get; set; }
    }
}
