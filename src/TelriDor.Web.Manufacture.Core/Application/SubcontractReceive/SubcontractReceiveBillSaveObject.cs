using Galbenia.Dependency;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SubcontractTask;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using AutoMapper;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractReceive
{
    /// <summary>
    /// 委外发料领料单的应用服务类
    /// </summary>
    public partial class SubcontractReceiveAppService : BillBaseAppProvider, ISubcontractReceiveAppService
    {
    }

    /// <summary>
    /// 委外发料领料单的保存对象
    /// </summary>
    public class SubcontractReceiveBillSaveObject
    {

    }
}
