/*
 * Holds the filter values for a bill-code-seed page on top of the shared page parameters. These
 * are the bill types, a start and end date kept as unparsed strings, and an integer flowtype.
 */
using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Repository.Entitys.BillCodeSeed;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using ICSharpCode.SharpZipLib.Zip;
using NPOI.XSSF.UserModel;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.SysManage.BillCodeSeed
{
    /// <summary>
    /// Marked [Serializable], so every property added here must stay of a serializable type.
    /// </summary>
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
