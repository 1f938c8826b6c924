using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractMaterial.Dtos.LoadBill
{
    /// <summary>
    /// Header payload returned when a bill is loaded. Keys are serialized in lower case.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractMaterialBillIndex_LoadBillDto : BillBase_IndexModel, INewBillResponse
    {
        /// <summary>
        /// Chooses the grid layout on the client.
        /// </summary>
        public int GridType { get; set; }

        /// <summary>
        /// 分支机构ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 分支机构
        /// </summary>
        public string SFullName { get; set; }
        
        /// <summary>
        /// 部门ID
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 收发类别
        /// </summary>
        public int OtherInOutType { get; set; }

        /// <summary>
        /// 收发类别全称
        /// </summary>
        public string OtherTypeFullName { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 审核人ID
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 附件
        /// </summary>
        public int WithFile { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime? CheckTime { get; set; }

        /// <summary>
        /// 记账时间
        /// </summary>
        public DateTime? Posttime { get; set; }

        /// <summary>
        /// 记账人
        /// </summary>
        public int Poster { get; set; }

        /// <summary>
        /// 委外类别
        /// </summary>
        public int SubcontractType { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 发货仓库ID
        /// </summary>
        public int KOutID { get; set; }

        /// <summary>
        /// 发货仓库
        /// </summary>
        public string KoutFullName { get; set; }

        /// <summary>
        /// 领取仓库ID
        /// </summary>
        public int KInID { get; set; }

        /// <summary>
        /// 领取仓库简称
        /// </summary>
        public string KInFullName { get; set; }

        /// <summary>
        /// 经手人ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 总金额（原币）
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 会计月份
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// 是否红字
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 委外加工厂商ID
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 委外加工厂商
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 交易客户ID
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 是否获取物料清单BOM
        /// </summary>
        public int IfGetLastMatr { get; set; }


/// <summary>
/// 单据数据体1
/// </summary>
public List<SubcontractMaterialBill_Product_LoadBillDto> Products { get; set; }


/// <summary>
/// 单据数据体2
/// </summary>
public List<SubcontractMaterialBill_Material_LoadBillDto> Details { get; set; }
        /// <summary>
        /// -999 is the default that means no import type was given, the same as on the save
        /// payload.
        /// </summary>
        public int ImportType { get; set; } = -999;
    }
}
