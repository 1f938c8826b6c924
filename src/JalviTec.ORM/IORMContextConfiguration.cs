namespace JalviTec.ORM
{
    /// <summary>
    /// 数据库操作上下文配置定义
    /// </summary>
    public interface IORMContextConfiguration
    {
        /// <summary>
        /// 命令超时时间
        /// </summary>
        int DefaultCommandTimeout { get; set; }
        /// <summary>
        /// AOP AopEvents 配置事件
        /// </summary>
        AopEvents AopEvents { get; set; }
    }
}
