namespace TelriDor.Web.BasicConfigModules.Domain.Model.Common
{
    /// <summary>
    /// 自定义表请求参数
    /// </summary>
    public class CustomInputEntity : IEntity
    {
        /// <summary>
        /// 主键
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 主键名称
        /// </summary>
        public string Primarykey { get; set; }
        /// <summary>
        /// 表名称
        /// </summary>
        public string Table { get; set; }
    }
}
