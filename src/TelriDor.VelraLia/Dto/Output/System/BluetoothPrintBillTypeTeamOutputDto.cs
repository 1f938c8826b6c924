/*
 * Groups paper definitions and bill records for a Bluetooth print preview. The constructor
 * replaces both lists, so each instance starts with two empty, non-null lists.
 */
using AutoMapper;
using TelriDor.DbConnection;
using TelriDor.VelraLia.Descriptor;
using TelriDor.VelraLia.Dto.Model;
using System.Collections.Generic;

namespace TelriDor.VelraLia.Dto.Output.System
{
    /// <summary>
    /// 蓝牙打印预览单据小票类型团体输出参数
    /// </summary>
    public class BluetoothPrintBillTypeTeamOutputDto
    {
        /// <summary>
        /// 纸张
        /// </summary>
        public virtual List<PrintPaperModel> paperList { get; set; } = new List<PrintPaperModel>();
        /// <summary>
        /// 单据
        /// </summary>
        public virtual List<dynamic> billList { get; set; }

        public BluetoothPrintBillTypeTeamOutputDto()
        {
            billList = new List<dynamic>();
            paperList = new List<PrintPaperModel>();
        }
    }
}
