using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill;
using TelriDor.Web.Models;
using AutoMapper;
using TelriDor.Web.BillPublicService.Auditing;

using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.Common.Dto;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save
{
    /// <summary>
    /// 自制入库 自制入库单 保存
    /// </summary>
    [BillNumber(BillMajorType.Produce, BillMinorType.SelfMadeReceive, BillType.SELFMADE_RECEIVEBILL_VCHTYPE, BillType.SELFMADE_RECEIVEBILL_VCHTYPE)]
    [FunctionPermission("SELFMADE_RECEIVEBILL", "SELFMADE_RECEIVEBILL_VIEW", "SELFMADE_RECEIVEBILL_EDIT", "SELFMADE_RECEIVEBILL_ADD", "SELFMADE_RECEIVEBILL_CENCEL", "SELFMADE_RECEIVEBILL_DELETE", "SELFMADE_RECEIVEBILL_MONITOR", "SELFMADE_RECEIVEBILL_AUDIT", "SELFMADE_RECEIVEBILL_NETCHECK", "SELFMADE_RECEIVEBILL_GENOT")]
    public partial class SelfMadeReceiveBillIndex_SaveDto : SelfMadeReceiveBillEntity, ISaveBillAppProvider<SelfMadeReceiveBillIndex_SaveDto>
    {
    }
}
