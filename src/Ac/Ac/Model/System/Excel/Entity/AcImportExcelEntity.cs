namespace Ac.Model.System.Excel.Entity
{
    /// <summary>
    /// 匹配模式
    /// </summary>
    public enum MatchingPattern
    {
        /// <summary>
        /// FullName is implicitly 1: rows are matched either by user code or by full name.
        /// </summary>
        UserCode=0,
        FullName
    }

    /// <summary>
    /// 文本对齐位置
    /// </summary>
    public enum TextAlign
    {
        /// <summary>
        /// Center and Right are implicitly 1 and 2.
        /// </summary>
        Left = 0,
        Center,
        Right
    }
}
