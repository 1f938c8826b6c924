using System;
using System.Collections.Concurrent;
using System.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Entity;
using TelriDor.Web.BaseModules.Caches;
using TelriDor.Web.BasicConfigModules.Ptype.Entity;
using TelriDor.Web.BasicConfigModules.Ptype.Interface;
using TelriDor.Web.BasicConfigModules.ReportCenter.Entity;
using TelriDor.Web.BasicConfigModules.ReportCenter.Interface;
using TelriDor.Web.BasicConfigModules.SystemParameter.Entity;
using TelriDor.Web.BasicConfigModules.SystemParameter.Enums;
using TelriDor.Web.BasicConfigModules.SystemParameter.Interface;
using TelriDor.Web.BasicConfigModules.UserRelated.Entity;
using TelriDor.Web.BaseModules.Extension.Offline;
using TelriDor.Web.CommonModules.ServiceCommon.Trans;
using TelriDor.Web.BasicConfigModules.RowsLimit.Interface;
using TelriDor.Web.BasicConfigModules.CompanyInfo.Interface;
using TelriDor.Web.BasicConfigModules.UserRelated.Enums;
using TelriDor.Web.BasicConfigModules.IData.Entity;
using TelriDor.Web.BasicConfigModules.IData.Enums;
using TelriDor.Web.BasicConfigModules.IData.Interface;
using TelriDor.Web.BasicConfigModules.SysRetInfo.Enum;
using TelriDor.Web.BasicConfigModules.SysRetInfo.Interface;
using TelriDor.Web.BasicConfigModules.SysInterface.Enum;
using TelriDor.Web.BasicConfigModules.Goods.Entity;
using TelriDor.Web.BasicConfigModules.Goods.Interface;
using TelriDor.Web.BasicConfigModules.AccountPeriod.Entity;
using TelriDor.Web.BasicConfigModules.AccountPeriod.Interface;
using TelriDor.Web.BasicConfigModules.DocNum;
using TelriDor.Web.BasicConfigModules.DocNum.Interface;
using TelriDor.Web.BasicConfigModules.StorageCell;
using TelriDor.Web.BasicConfigModules.BatchNo;
using TelriDor.Web.BasicConfigModules.BatchNo.Interface;
using TelriDor.Web.DataContract.Enum;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.ServiceCommon.Serial;
using TelriDor.Web.BasicConfigModules.SerialSpec.Interface;
using TelriDor.Web.BasicConfigModules.SerialSpec.Enum;
using TelriDor.Web.Service.INV;
using TelriDor.Web.Models;
using TelriDor.Web.BaseModules;
using TelriDor.Web.Models.Common.Entity;
using TelriDor.Web.BasicConfigModules.BatchNo.Enum;
using TelriDor.Web.BaseModules.Extension.RuleSetting.Entity;
using TelriDor.Web.BillPublicService.PtypeUnitAssist;
using TelriDor.Web.BillPublicService.PtypeBatchNo;
using TelriDor.Web.BasicConfigModules.CompanyInfo.Enum;
using TelriDor.Web.BasicConfigModules.SupCus.Interface;
namespace TelriDor.Web.CommonModules.Serial
{
    /// <summary>
    /// Serializable like the other page arguments, so BillType must stay a serializable type.
    /// </summary>
    [Serializable]
    public class SerialPanelPageArgument : TelriDor.Web.Core.Pages.PageBaseParams
    {
        public BillType BillType
        {
            get;
            set;
        }
    }
}
