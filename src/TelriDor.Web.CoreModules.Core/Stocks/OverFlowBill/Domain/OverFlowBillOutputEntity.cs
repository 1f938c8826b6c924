using System.Collections.Generic;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Bill.StocksModules;

namespace TelriDor.Web.CoreModules.Core.Stocks.OverFlowBill.Domain
{

    /// <summary>
    /// 盘盈单主键明细输出entity
    /// </summary>
    public class OverFlowBillOutputEntity : StocksModules_IndexBaseModel
    {
        /// <summary>
        /// 获取或设置 盘盈机构
        /// </summary>
        public int KInID { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        /// PosterName
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        /// CheckTime
        /// </summary>
        public System.DateTime CheckTime { get; set; }

        /// <summary>
        /// PostTime
        /// </summary>
        public System.DateTime PostTime { get; set; }

        /// <summary>
        /// 合计金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 合计数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// Period
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// RedReason
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// Draft
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// IfAudit
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// RedWord
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 其他出入库类别
        /// </summary>
        public int OtherInOutType { get; set; }

        /// <summary>
        /// ATID
        /// </summary>
        public int ATID { get; set; }

        /// <summary>
        /// ARAPACID
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        /// WriteOff
        /// </summary>
        public int WriteOff { get; set; }

        /// <summary>
        /// WriteOffDate
        /// </summary>
        public System.DateTime WriteOffDate { get; set; }

        /// <summary>
        /// KInFullName
        /// </summary>
        public string KInFullName { get; set; }
        /// <summary>
        /// FullName
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// AuditorName
        /// </summary>
        public string AuditorName { get; set; }
        /// <summary>
        /// 倒冲类型
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// MultAType
        /// </summary>
        public   List<BillPublicService.MultipleAccount.ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// 盘盈单输出Detail
        /// </summary>
        public List<OverFlowBillDetailOutputEntity> Details { get; set; }

        //BO对象附加属性字段
        /// <summary>
        /// UserDefineIndex
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        //BO对象附加属性字段
        /// <summary>
        /// UserDefineDetail
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        
    }
}
