namespace Ac.Model.Accounting.VoucherCreate
{
    /// <summary>
    /// Table names and extra SQL fragments used to read source bills when generating a voucher
    /// line.
    /// </summary>
    public class LineDbConfig
    {
        /// <summary>
        /// 生成凭证-主表单据
        /// </summary>
        public string mainTableName { get; set; }

        /// <summary>
        /// 生成凭证-子表单据
        /// </summary>
        public string detailTableName { get; set; }

        /// <summary>
        /// 生成凭证-keymain附加信息
        /// </summary>
        public string SqlText { get; set; }

        /// <summary>
        /// 生成凭证-Detail附加信息
        /// </summary>
        public string NSqlText { get; set; }

        /// <summary>
        /// 会计科目编码
        /// </summary>
        public string UserCode { get; set; }

    }
}
