namespace Ac.Model.Accounting.VoucherCreate
{
    /// <summary>
    /// Default account code together with the extra SQL fragments for the main and detail queries.
    /// </summary>
    public class LineDefaultAtype
    {
        /// <summary>
        /// 会计科目编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 生成凭证-keymain附加信息
        /// </summary>
        public string SqlText { get; set; }

        /// <summary>
        /// 生成凭证-Detail附加信息
        /// </summary>
        public string NSqlText { get; set; }
    }
}
