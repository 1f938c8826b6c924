namespace Galbenia.Dress
{
    /// <summary>
    /// 系统常量。
    /// </summary>
    public static class SysConsts
    {
        /// <summary>
        /// 数量拓展字段伪名。
        /// </summary>
        public const string STR_QtyExpandColumnName = "qtyExpand";

        /// <summary>
        /// 数量拓展字段，细项索引字段名。
        /// </summary>
        public const string STR_DetailRowIndexField = "_detailRowIndex";

        /// <summary>
        /// 数量拓展字段，细项数量字段名。
        /// </summary>
        public const string STR_DetailRowCountField = "_detailRowCount";

        /// <summary>
        /// 子记录索引字段名。
        /// </summary>
        public const string STR_SubRowIndexField = "_subRowIndex";

        /// <summary>
        /// 子记录数量字段名。
        /// </summary>
        public const string STR_SubRowCountField = "_subRowCount";
    }
}
