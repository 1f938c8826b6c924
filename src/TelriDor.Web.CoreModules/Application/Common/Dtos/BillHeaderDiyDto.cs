using Galbenia.Web.Ajax;

namespace TelriDor.Web.CoreModules.Application.Common.Dtos
{
    /// <summary>
    ///     单据表头自定义对象
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class BillHeaderDiyDto
    {
        /// <summary>
        /// 字段名
        /// </summary>
        public string DataFiled { get; set; }
        /// <summary>
        /// 字段标题
        /// </summary>
        public string Label { get; set; }
        /// <summary>
        /// 是否可见
        /// </summary>
        public bool IsVisible { get; set; }
        /// <summary>
        /// Required flag, kept apart from IsVisible and IsDisplay. All three read false when the
        /// setting is not supplied.
        /// </summary>
        public bool IsRequired { get; set; }
        public int DataTypeId { get; set; }
        /// <summary>
        /// 是否显示
        /// </summary>
        public bool IsDisplay { get; set; }
        public string BaseInfo { get; set; }
    }
}
