/*
 * Page arguments shared by SerialMultInput and SerialQuickInput. They carry the out flag, the
 * serial management flag, the expected serial length, a product id and a list of entries. Each
 * entry is a serial with two remarks.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Entity;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using TelriDor.Web.BaseModules;
namespace TelriDor.Web.CommonModules.Serial
{
    [Serializable]
    public class SerialMultInputPageArgument : TelriDor.Web.Core.Pages.PageBaseParams
    {
        /// <summary>
        /// 是否出库
        /// </summary>
        public bool IsOut { get; set; }

        /// <summary>
        ///是否启用序列号管理
        /// </summary>
        public bool IfSerial { get; set; }

        /// <summary>
        /// 序列号长度  definite
        /// </summary>
        public int SerialLength { get; set; }

        /// <summary>
        /// Entries use the same field names as the columns that GetFileContent produces.
        /// </summary>
        public List<serialPanel> serialInfo { get; set; }

        /// <summary>
        /// A non-zero value makes SerialMultInput load the length from Bas_PType.SerialCount.
        /// </summary>
        public int PID { get; set; }

    }
    public class serialPanel
    {
        /// <summary>
        /// 序列号
        /// </summary>
        public string serial { get; set; }
        /// <summary>
        /// 备注1
        /// </summary>
        public string remarks1 { get; set; }
        /// <summary>
        /// 备注2
        /// </summary>
        public string remarks2 { get; set; }
    }
}
