namespace Galbenia.Web.Script.UI.Configurations
{
    /// <summary>
    /// 控件配置数据实体
    /// </summary>
    [System.Serializable]
    public class ControlsConfigurationEntity
    {
        /// <summary>
        /// 属性名
        /// </summary>
        public string AttributeName { get; set; }
        /// <summary>
        /// 属性值
        /// </summary>
        public object AttributeValue { get; set; }
        /// <summary>
        /// 初始值
        /// </summary>
        public object AttributeDefultValue { get; set; }
        /// <summary>
        /// 是否需要配置json
        /// </summary>
        public bool IsAppendConfigJson { get; set; }
    }
}
