namespace Ac.Model.S3
{
    //公司信息
    public class S3_CompanyInfo_Dto
    {
        /// <summary>
        /// 公司编号
        /// </summary>
        public string CompanyUserCode { get; set; } = string.Empty;

        /// <summary>
        /// 公司全称
        /// </summary>
        public string CompanyFullName { get; set; } = string.Empty;

        /// <summary>
        /// 公司名称
        /// </summary>
        public string CompanyName { get; set; } = string.Empty;

        /// <summary>
        /// 公司地址, 同公司电话
        /// </summary>
        public string CompanyTelAndAddress { get; set; } = string.Empty;

        /// <summary>
        /// 公司邮编
        /// </summary>
        public string CompanyPostCode { get; set; } = string.Empty;

        /// <summary>
        /// 公司税号
        /// </summary>
        public string CompanyTaxNumber { get; set; } = string.Empty;

        /// <summary>
        /// 公司开户行帐号
        /// </summary>
        public string CompanyBankAndAcount { get; set; } = string.Empty;

        /// <summary>
        /// 公司备注
        /// </summary>
        public string CompanyComment { get; set; } = string.Empty;

        /// <summary>
        /// 电话1
        /// </summary>
        public string CompanyTel1 { get; set; } = string.Empty;

        /// <summary>
        /// 开户银行
        /// </summary>
        public string CompanyBank { get; set; } = string.Empty;
    }
}
