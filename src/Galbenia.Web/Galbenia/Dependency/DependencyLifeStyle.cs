namespace Galbenia.Dependency
{
    /// <summary>
    /// 依赖注入对象的生命周期
    /// </summary>
    public enum DependencyLifeStyle
    {
        /// <summary>
        /// 单例
        /// </summary>
        Singleton,

        /// <summary>
        /// 每次解析新建
        /// </summary>
        Transient
    }
}
