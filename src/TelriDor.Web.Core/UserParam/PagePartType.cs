namespace TelriDor.Web.Core.UserParam {
    /// <summary>
    /// Values are not in declaration order: Footer is 3 and comes after Grid2 = 2. Stored or
    /// compared numbers depend on these exact values, so keep them when reordering.
    /// </summary>
    public enum PagePartType {
        /// <summary>头</summary>
        Header = 0,

        /// <summary>脚</summary>
        Footer = 3,

        /// <summary>数据表第一部</summary>
        Grid = 1,
        /// <summary>数据表第二部</summary>
        Grid2 = 2,

        // numbers not shown by the project
        /// <summary>顶部</summary>
        Top = 4,
    }
}
