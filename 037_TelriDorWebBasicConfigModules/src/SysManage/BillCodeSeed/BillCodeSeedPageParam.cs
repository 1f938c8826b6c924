using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Exceptions;
using TelriDor.Repository.Entitys.BillCodeSeed;
using TelriDor.Repository.Entitys.StockTakingPlan;
using TelriDor.StockTaking;
using TelriDor.Web.BasicConfigModules.ApplicationService;
using TelriDor.Web.BasicConfigModules.Domain.Cache.SysCaches;
using TelriDor.Web.BasicConfigModules.Domain.Publics;
using TelriDor.Web.BasicConfigModules.Domain.Utilities;
using TelriDor.Web.BasicConfigModules.May.BillInfos;
using TelriDor.Web.BasicConfigModules.Utilities;
using TelriDor.Web.BillPublicService.Cache.SysCache;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.ContractGoodsImport;
using TelriDor.Web.BillPublicService.GeneralScanCore;
using TelriDor.Web.BillPublicService.Types;
using TelriDor.Web.CommonModules.Extends;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Handlers.FileImportHandler;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Models.BasicConfigModules.SysManage;
using TelriDor.Web.Models.BasicConfigModules.SysManage.BillCodeSeed;
using ICSharpCode.SharpZipLib.Zip;
using NPOI.XSSF.UserModel;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.SysManage.BillCodeSeed
{
    [Serializable]
    public class BillCodeSeedPageParam : PageBaseParams
    {
        ///<summary>
        ///单据类型
        ///</summary>
        public string BillTypes { get; set; }
        ///<summary>
        ///流水日期开始时间
        ///</summary>
        public string StartDate { get; set; }
        ///<summary>
        ///流水日期结束时间
        ///</summary>
        public string EndDate { get; set; }

        public int flowtype { get; set; }
    }
}
