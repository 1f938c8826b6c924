/*
 * Returns a saved batch top-up bill to the client, filled from VipAddMoneyBatchBillOutputEntity.
 * It holds the header ids and names, amounts, posting and write-off state, card rows in Details,
 * user-defined data and the multi-account list. Unlike on the input, ids and amounts here are
 * non-nullable, so a value the mapping leaves unset reads as zero rather than null.
 */
using System;
using System.Collections.Generic;
using Galbenia.AutoMappers;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.VipModules.Core.Billings.VipAddMoneyBatchBill.Domain;

namespace TelriDor.Web.VipModules.Application.Billings.VipAddMoneyBatchBill.Dtos
{
    [CreateMapFrom(true, typeof(VipAddMoneyBatchBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class VipAddMoneyBatchBillOutput: BillBase_IndexModel
    {
        public int SID { get; set; }

        public int EID { get; set; }

        public int DID { get; set; }

        public int BID { get; set; }

        public int DealBID { get; set; }

        public int AID { get; set; }

        public string AFullName { get; set; }

        public int CID { get; set; }

        /// <summary>
        /// This total has no counterpart on the input type.
        /// </summary>
        public decimal NChargeOffTotal { get; set; }

        public decimal TotalInMoney { get; set; }

        public decimal NTotalInMoney { get; set; }

        public decimal TotalMoney { get; set; }

        public decimal NTotalMoney { get; set; }

        public decimal PreferenceMoney { get; set; }

        public decimal NPreferenceMoney { get; set; }

        public decimal Rate { get; set; }

        public int ARAPACID { get; set; }

        public int Atid { get; set; }

        public bool IfMulAccount { get; set; }
        /// <summary>
        /// Uses the same entry type as the input's MultAType list.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        public bool Draft { get; set; }

        public int CheckIndex { get; set; }

        public int Poster { get; set; }

        public string RedReason { get; set; }

        public int WriteOff { get; set; }

        public int RedWord { get; set; }

        public DateTime WriteOffDate { get; set; }

        public DateTime CheckTime { get; set; }

        public DateTime PostTime { get; set; }

        public int IfAudit { get; set; }

        /// <summary>
        /// This is the only nullable value type in this class; every other id, amount and date is
        /// non-nullable.
        /// </summary>
        public int? AlertDay { get; set; }

        public int Period { get; set; }

        public string SFullName { get; set; }

        public string DFullName { get; set; }

        public string BFullName { get; set; }

        public string EFullName { get; set; }


        public string FullName { get; set; }

        public string ArapacidName { get; set; }

        public string PosterName { get; set; }

        public string AuditorName { get; set; }

        /// <summary>
        /// Rows come back as VipAddMoneyBatchBillOutputDetail, which adds a card state and a name
        /// to the fields of the input row.
        /// </summary>
        public List<VipAddMoneyBatchBillOutputDetail> Details { get; set; }

        public UserDefineBillIndexEntity  UserDefineIndex { get; set; }

        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        /// <summary>
        /// 导入类型  -999 导入   -1费用批量新增  0销售批发 1销售零售  2采购进货 3采购退货 4销售退货 5商品成本调价单 6商品批发调价单 7商品零售调价单 8采购调价单 9其他出入库单 10商品调拨 11商品报损单 12商品报溢单 13单位转换单
        /// </summary>
        public int ImportType { get; set; } = -999;
    }
}
