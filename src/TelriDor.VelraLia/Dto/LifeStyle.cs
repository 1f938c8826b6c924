namespace TelriDor.VelraLia.Dto {
    /// <summary>
    /// 生命周期。
    /// </summary>
    public enum LifeStyle {

        /// <summary>
        /// 单例
        /// </summary>
        Singleton = 0,

        /// <summary>
        /// 瞬时
        /// </summary>
        Transient = 1,
    }
}
