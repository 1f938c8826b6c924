using System.Collections.Generic;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;

namespace TelriDor.Web.CoreModules.Core.Stocks.OverFlowBill.Domain
{
    /// <summary>
    /// 盘盈单Entity
    /// </summary>
    public class OverFlowBillEntity
    {
        //商用输入附加属性字段
        /// <summary>
        ///     获取或设置 单据流水号
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        ///     获取或设置 单据日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        ///     获取或设置 单据编号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        ///     获取或设置 BillType
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        ///     获取或设置 BID
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        ///     获取或设置 DealBID
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        ///     获取或设置 EID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        ///     获取或设置 盘盈机构
        /// </summary>
        public int KInID { get; set; }
        /// <summary>
        ///     获取或设置 盘亏机构
        /// </summary>
        public int KOutID { get; set; }
        /// <summary>
        ///     获取或设置 部门
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        ///     获取或设置 SID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        ///     获取或设置 制单人
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        ///     获取或设置 最后更新人
        /// </summary>
        public int Reviser { get; set; }
        /// <summary>
        ///     获取或设置 制单人
        /// </summary>
        public int Poster { get; set; }
        /// <summary>
        ///     获取或设置 CreateDate
        /// </summary>
        public System.DateTime CreateDate { get; set; }
        /// <summary>
        ///     获取或设置 LastUpdateTime
        /// </summary>
        public System.DateTime LastUpdateTime { get; set; }
        /// <summary>
        ///     获取或设置 CheckTime
        /// </summary>
        public System.DateTime CheckTime { get; set; }
        /// <summary>
        ///     获取或设置 PostTime
        /// </summary>
        public System.DateTime PostTime { get; set; }
        /// <summary>
        ///     获取或设置 合计金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        ///     获取或设置 合计数量
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        ///     获取或设置 Period
        /// </summary>
        public int Period { get; set; }
        /// <summary>
        ///     获取或设置 Explain
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        ///     获取或设置 Comment
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        ///     获取或设置 RedReason
        /// </summary>
        public string RedReason { get; set; }
        /// <summary>
        ///     获取或设置 Draft
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        ///     获取或设置 IfAudit
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }
        /// <summary>
        ///     获取或设置 RedWord
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        ///     获取或设置 其他出入库类别
        /// </summary>
        public int OtherInOutType { get; set; }
        /// <summary>
        ///     获取或设置 ATID
        /// </summary>
        public int ATID { get; set; }
        /// <summary>
        ///     获取或设置 ARAPACID
        /// </summary>
        public int ARAPACID { get; set; }
        /// <summary>
        ///     获取或设置 WriteOff
        /// </summary>
        public int WriteOff { get; set; }
        /// <summary>
        ///     获取或设置 ifCargo
        /// </summary>
        public bool IfCargo { get; set; }
        /// <summary>
        ///     获取或设置 WriteOffDate
        /// </summary>
        public System.DateTime WriteOffDate { get; set; }
        /// <summary>
        ///     获取或设置 倒冲类型
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// MultAType
        /// </summary>
        public List<BillPublicService.MultipleAccount.ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        ///     获取或设置 Details
        /// </summary>
        public List<OverFlowBillDetailEntity> Details { get; set; }

        //BO对象附加属性字段
        /// <summary>
        ///     获取或设置 BO对象附加属性UserDefineIndex
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        //BO对象附加属性字段
        /// <summary>
        ///     获取或设置 BO对象附加属性UserDefineDetail
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// FileIDList
        /// </summary>
        public string FileIDList { get; set; }
    }
}
