using System.Collections.Generic;


namespace TelriDor.VelraLia.Dto.Input.BaseInfo
{
    /// <summary>
    /// 添加业务往来
    /// </summary>
    public class AddBTypeInfoModel: PubReqDataModel
    {
        /// <summary>
        /// 业务单据ID，若为空则由服务端生成GUID值
        /// </summary>
        public string BillID { get; set; }

        /// <summary>
        /// 往来类别(1客商资料, 2供应商资料)
        /// </summary>
        public string BTypeType { get; set; }

        /// <summary>
        /// 父级ID
        /// </summary>
        public string ParID { get; set; }

        /// <summary>
        /// 往来编码，若为空则由服务器根据指定业务类型生成的自动编码规则生成
        /// </summary>
        public string BTypeCode { get; set; }

        /// <summary>
        /// 往来名称
        /// </summary>
        public string BTypeName { get; set; }

        /// <summary>
        /// 助记符
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 五笔助记码
        /// </summary>
        public string PyCode { get; set; }

        /// <summary>
        /// 职员ID
        /// </summary>
        public string EID { get; set; }

        /// <summary>
        /// 业务区域ID
        /// </summary>
        public string ARID { get; set; }

        /// <summary>
        /// 采购单价计算类型ID
        /// </summary>
        public string BuyPriceType { get; set; }

        /// <summary>
        /// 采购优惠率%
        /// </summary>
        public string BuyDiscount { get; set; }

        /// <summary>
        /// 销售单价计算类型ID
        /// </summary>
        public string SalePriceType { get; set; }

        /// <summary>
        /// 销售优惠率%
        /// </summary>
        public string SaleDiscount { get; set; }

        /// <summary>
        /// 客商归属客户ID
        /// </summary>
        public string CID { get; set; }

        /// <summary>
        /// 返利跟踪(0需要返利跟踪,1不需要返利跟踪)
        /// </summary>
        public string PriceTrack { get; set; }

        /// <summary>
        /// 相关电话号码1
        /// </summary>
        public string Tel1 { get; set; }

        /// <summary>
        /// 相关电话号码2
        /// </summary>
        public string Tel2 { get; set; }

        /// <summary>
        /// 相关电话号码3
        /// </summary>
        public string Tel3 { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 地址定位，经度
        /// </summary>
        public string Longitude { get; set; }

        /// <summary>
        /// 地址定位，纬度
        /// </summary>
        public string Latitude { get; set; }

        /// <summary>
        /// 传真
        /// </summary>
        public string Fax { get; set; }

        /// <summary>
        /// 电子邮件
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// 网址
        /// </summary>
        public string WebSite { get; set; }

        /// <summary>
        /// 邮政编码
        /// </summary>
        public string PostCode { get; set; }

        /// <summary>
        /// 注册号
        /// </summary>
        public string TaxNumber { get; set; }

        /// <summary>
        /// 开户银行名称
        /// </summary>
        public string BankName { get; set; }

        /// <summary>
        /// 开户网点
        /// </summary>
        public string Bank { get; set; }

        /// <summary>
        /// 开户账号
        /// </summary>
        public string BankAcount { get; set; }

        /// <summary>
        /// 客户备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 分配往来对象ID（代表该客商客户被另一往来往来对象&lt;该往来对象归属与自己的供应商&gt;认领）
        /// </summary>
        public string GatherBID { get; set; }

        /// <summary>
        /// 客户信用额度（无限制信额度:-1）
        /// </summary>
        public string Credit { get; set; } = "-1";

        /// <summary>
        /// 联系人列表(取上一次往来新加联系人的BillID为明细联系人的单据ID)(创建明细时应集成BTypeBaseModel中所有属性)
        /// </summary>
        public List<LinkManListModel> LinkManList { get; set; }

        /// <summary>
        /// 图片列表(取上一次往来新加联系人或所属往来对象的单据ID为明细图片列表的单据ID)
        /// </summary>
        public List<ImageListModel> ImageList { get; set; }

    }
}
