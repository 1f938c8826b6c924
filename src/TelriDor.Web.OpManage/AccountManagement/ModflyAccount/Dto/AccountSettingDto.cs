using Galbenia.AutoMappers;
using TelriDor.Web.OpManage.AccountManagement.AccountManage.Dto;

namespace TelriDor.Web.OpManage.AccountManagement.ModflyAccount.Dto
{
    /// <summary>
    /// 账套设置传到前台的wf单值变量
    /// </summary>
    [CreateMapFrom(typeof(AccountManageDto), typeof(DigitConfigrationDto))]
    public class AccountSettingDto
    {
        /// <summary>
        /// 账套Id
        /// </summary>
        public long CompanyID { get; set; }
        /// <summary>
        /// 数据库名
        /// </summary>
        public string DbName { get; set; }
        /// <summary>
        /// 帐套编号
        /// </summary>
        public string ACode { get; set; }
        /// <summary>
        /// 帐套名称
        /// </summary>
        public string AName { get; set; }
        /// <summary>
        /// 是否默认引入账套
        /// </summary>
        public string Display { get; set; }
        /// <summary>
        /// 显示顺序
        /// </summary>
        public string Actived { get; set; }
        /// <summary>
        /// 帐套创建时间
        /// </summary>
        public string CreateTime { get; set; }
        /// <summary>
        /// 数据库排列顺序
        /// </summary>
        public string DisplayOrder { get; set; }
        /// <summary>
        /// required为空代表运行版
        /// </summary>
        public string Ver { get; set; }
        /// <summary>
        /// required为空代表进销存
        /// </summary>
        public string Pro { get; set; }
        /// <summary>
        /// 公司编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 公司全称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 账套名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 联系电话
        /// </summary>
        public string Tel1 { get; set; }
        /// <summary>
        /// 邮编
        /// </summary>
        public string PostCode { get; set; }
        /// <summary>
        /// 税号
        /// </summary>
        public string TaxNumber { get; set; }
        /// <summary>
        /// 开户银行
        /// </summary>
        public string Bank { get; set; }
        /// <summary>
        /// 银行帐号
        /// </summary>
        public string BankAndAcount { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// wf单  包含地址及单位信息
        /// </summary>
        public string TelAndAddress { get; set; }
        /// <summary>
        /// 系统配置名
        /// </summary>
        public string ConfigName { get; set; }
        /// <summary>
        /// 系统配置值
        /// </summary>
        public string Value { get; set; }
        /// <summary>
        /// 会计年
        /// </summary>
        public string FYear { get; set; }
        /// <summary>
        /// 会计月
        /// </summary>
        public string Period { get; set; }
        /// <summary>
        /// 是否启用双计量单位
        /// </summary>
        public string DoubleUnit { get; set; }
        /// <summary>
        /// 总账是否允许录入辅助核算
        /// </summary>
        public string IsHavePeriod { get; set; }
        /// <summary>
        /// 会计科目代码
        /// </summary>
        public string BwbCode { get; set; }
        /// <summary>
        /// 会计科目名称
        /// </summary>
        public string BwbCodeFullName { get; set; }
        /// <summary>
        /// 独立跟分销商
        /// </summary>
        public string Aloneusebsys { get; set; }
        /// <summary>
        /// 仓库启用项目
        /// </summary>
        public string IsFreeItem { get; set; }
        /// <summary>
        /// 启用外币核算
        /// </summary>
        public string IsForeignCurrency { get; set; }
        /// <summary>
        /// 数量保留位数
        /// </summary>
        public int Qty { get; set; }
        /// <summary>
        /// 单价保留小数位数
        /// </summary>
        public int Price { get; set; }
        /// <summary>
        /// 金额保留位数
        /// </summary>
        public int Total { get; set; }
        /// <summary>
        /// 价格保留小数位数
        /// </summary>
        public int Discount { get; set; }
        /// <summary>
        /// 税额保留小数位数
        /// </summary>
        public int Tax { get; set; }
        /// <summary>
        /// 汇率保留小数位数
        /// </summary>
        public int ExchangeRate { get; set; }
        /// <summary>
        /// 百分比保留小数位数
        /// </summary>
        public int Percentage { get; set; }
        /// <summary>
        /// 换算率保留小数位数
        /// </summary>
        public int TranslateRate { get; set; }
        /// <summary>
        /// 数量四舍五入方式
        /// </summary>
        public int QtyNumberFormat { get; set; }
        /// <summary>
        /// 单价四舍五入方式
        /// </summary>
        public int PriceNumberFormat { get; set; }
        /// <summary>
        /// 金额四舍五入方式
        /// </summary>
        public int TotalNumberFormat { get; set; }
        /// <summary>
        /// 价格四舍五入方式
        /// </summary>
        public int DiscountNumberFormat { get; set; }
        /// <summary>
        /// 税额四舍五入方式
        /// </summary>
        public int TaxNumberFormat { get; set; }
        /// <summary>
        /// 汇率四舍五入方式
        /// </summary>
        public int ExchangeRateNumberFormat { get; set; }
        /// <summary>
        /// 百分比四舍五入方式
        /// </summary>
        public int PercentageNumberFormat { get; set; }
        /// <summary>
        /// 换算率四舍五入方式
        /// </summary>
        public int TranslateRateNumberFormat { get; set; }
        /// <summary>
        /// 紧急处理单启用
        /// </summary>
        public int isOpenBill { get; set; }
        /// <summary>
        /// 长期付费模式，是否可以修改业务当期期间
        /// </summary>
        public string inicanmodify { get; set; }
        /// <summary>
        /// 是否限制录入科目只能为末级科目
        /// </summary>
        public int ifValidateAccount { get; set; }
        /// <summary>
        /// 产品分类，0表示普通管理，1接单管理，2工厂管理
        /// </summary>
        public int prodcutClassify { get; set; }
        /// <summary>
        /// 存储修改时产品分类的旧值
        /// </summary>
        public int oldproductClassify { get; set; }
        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; } = -1;
        
    }
}
