using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using TelriDor.Web.Models.Bill.StocksModules;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Stocks.LoseBill.Domain
{
    /// <summary>
    /// 报损单 输出实体
    /// </summary>
    public class LoseBillOutputEntity : StocksModules_IndexBaseModel
    {
        /// <summary>
        /// 仓库 SID
        /// </summary>
        public int KOutID { get; set; }
        /// <summary>
        /// 过账人 ID
        /// </summary>
        public int Poster { get; set; }
        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime CheckTime { get; set; }
        /// <summary>
        /// 复核时间
        /// </summary>
        public DateTime PostTime { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 总数量
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// 会计期间
        /// </summary>
        public int Period { get; set; }
        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }
        /// <summary>
        /// 草稿
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 单据审核状态
        /// <para>0未审核、1已审核、2审核中</para>
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// 红字 0 蓝字 1 红字
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 收发类别
        /// </summary>
        public int OtherInOutType { get; set; }
        /// <summary>
        /// 多帐套id
        /// </summary>
        public int ATID { get; set; }
        /// <summary>
        /// 往来账ID
        /// </summary>
        public int ARAPACID { get; set; }
        /// <summary>
        /// 是否核销
        /// </summary>
        public int WriteOff { get; set; }
        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 仓库全名
        /// </summary>
        public string KOutFullName { get; set; }
        /// <summary>
        /// 全名
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 审核人名称
        /// </summary>
        public string AuditorName { get; set; }
        /// <summary>
        /// 多帐套信息
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// 报损单详情
        /// </summary>
        public List<LoseBillDetailOutputEntity> Details { get; set; }
        /// <summary>
        /// 表头自定义字段内容
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        /// <summary>
        /// 表身自定义字段集合
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        /// <summary>
        /// 导入类型
        /// <para>-999：非导入</para>
        /// <para>-5030：根据其他出库单导入</para>
        /// </summary>
        public int ImportType { get; set; } = -999;
    }
}
