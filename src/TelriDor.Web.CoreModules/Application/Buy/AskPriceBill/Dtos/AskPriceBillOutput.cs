using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models.Bill.BuyModules;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Buy.AskPriceBill.Dtos
{
    /// <summary>
    /// 询价单输出 Dto
    /// </summary>
    [CreateMapFrom(false, typeof(AskPriceBillOutput), ScanProperty = true)]
    [EntityClass(LowerCaseKey = true)]
    public class AskPriceBillOutput : BuyModules_IndexBaseModel
    {
        /// <summary>
        /// 单据号码
        /// </summary>
        public long BillNumberId { get; set; }

        /// <summary>
        /// 仓库
        /// </summary>
        public string CFullName { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        public decimal? Tax { get; set; }

        /// <summary>
        /// 优惠率
        /// </summary>
        public decimal? Discount { get; set; }

        /// <summary>
        /// 附件标志
        /// </summary>
        public int WithFile { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// 审核标志
        /// </summary>
        public int? IfAudit { get; set; }

        /// <summary>
        /// 索要最多价格数量
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 单据暂停
        /// </summary>
        public int IsStop { get; set; }

        /// <summary>
        /// Details
        /// </summary>
        public List<AskPriceBillOutputDetail> Details { get; set; }

        /// <summary>
        /// 自定义显示目录
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        /// <summary>
        /// 自定义列
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// 含税 未税标志
        /// </summary>
        public int ARType { get; set; }

        /// <summary>
        /// This is the document progress flag, mirroring IsDone on the input header. The output
        /// carries it as a plain int, so it reads 0 when not mapped.
        /// </summary>
        public int IsDone { get; set; }

        /// <summary>
        /// 优惠金额
        /// </summary>
        [SkipHandler]
        public decimal? PreferenceMoney { get; set; }

        /// <summary>
        /// 非税优惠金额
        /// </summary>
        [SkipHandler]
        public decimal? NPreferenceMoney { get; set; }

        /// <summary>
        /// 非税上限金额
        /// </summary>
        [SkipHandler]
        public decimal? NMaxTotal { get; set; }

        /// <summary>
        /// 非税下限金额
        /// </summary>
        [SkipHandler]
        public decimal? NMinTotal { get; set; }

        /// <summary>
        /// 上限金额
        /// </summary>
        [SkipHandler]
        public decimal? MaxTotal { get; set; }

        /// <summary>
        /// 下限金额
        /// </summary>
        [SkipHandler]
        public decimal? MinTotal { get; set; }

        /// <summary>
        /// 下限数量
        /// </summary>
        [SkipHandler]
        public decimal? MinTotalQty { get; set; }

        /// <summary>
        /// 上限数量
        /// </summary>
        [SkipHandler]
        public decimal? MaxTotalQty { get; set; }

        /// <summary>
        /// 导入类型
        /// </summary>
        public int? ImportType { get; set; } = -999;
    }
}
