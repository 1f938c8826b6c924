namespace Galbenia.Dress
{
    /// <summary>
    /// 显示方式
    /// </summary>
    public enum DressDisplayMode
    {
        /// <summary>
        /// 款号行
        /// </summary>
        Master,

        /// <summary>
        /// 色号行
        /// </summary>
        Standard,

        /// <summary>
        /// 明细行
        /// </summary>
        Detail
    }

    /// <summary>
    /// The numeric order Master=0, Standard=1, Detail=2 matters because SetState casts an int to
    /// this type.
    /// </summary>
    public enum Dress2DisplayMode
    {
        /// <summary>
        /// 款号行
        /// </summary>
        Master,

        /// <summary>
        /// 色号行
        /// </summary>
        Standard,

        /// <summary>
        /// 明细行
        /// </summary>
        Detail
    }
}
