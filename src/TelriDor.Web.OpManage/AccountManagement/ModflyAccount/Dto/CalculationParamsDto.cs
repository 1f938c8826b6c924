using Galbenia.AutoMappers;

namespace TelriDor.Web.OpManage.AccountManagement.ModflyAccount.Dto
{
    /// <summary>
    /// 计算参数
    /// </summary>
    [CreateMapTo(typeof(AccountSettingDto))]
    public class CalculationParamsDto
    {
        /// <summary>
        /// 使用参数
        /// </summary>
        public string ConfigName { get; set; }
        /// <summary>
        /// Value
        /// </summary>
        public string Value { get; set; }
        /// <summary>
        /// FYear
        /// </summary>
        public string FYear { get; set; }
        /// <summary>
        /// Period
        /// </summary>
        public string Period{ get; set; }
        /// <summary>
        /// 是否启用双计量单位
        /// </summary>
        public string DoubleUnit { get; set; }
        /// <summary>
        /// 会计科目允许录入辅助核算
        /// </summary>
        public string IsHavePeriod { get; set; }
        /// <summary>
        /// 会计科目编号
        /// </summary>
        public string BwbCode { get; set; }
        /// <summary>
        /// 会计科目名字
        /// </summary>
        public string BwbCodeFullName { get; set; }
        /// <summary>
        /// 是否独立跟分销商核算
        /// </summary>
        public string Aloneusebsys { get; set; }
        /// <summary>
        /// 仓库是否启用项目
        /// </summary>
        public string IsFreeItem { get; set; }
        /// <summary>
        /// 是否启用外币核算
        /// </summary>
        public string IsForeignCurrency { get; set; }
    }
}
