namespace TelriDor.Web.BasicConfigModules.Domain.Model.Common
{
    /// <summary>
    /// 启用与停用实体
    /// </summary>
    public class StartOrStopEntity : IEntity
    {
        /// <summary>
        /// 父ID
        /// </summary>
        public string Typeid { get; set; }
        /// <summary>
        /// 启用状态 0：启用，1：停用
        /// </summary>
        public int IsStart { get; set; }

        /// <summary>
        /// Table selects the table whose rows IsStart switches. This type does not validate it.
        /// </summary>
        public string Table { get; set; }
    }
    
}
