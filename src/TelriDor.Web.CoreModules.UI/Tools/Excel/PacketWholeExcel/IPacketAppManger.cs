/*
 * Packing-list export contract that, unlike the template manager, takes no ExcelType; calls pass
 * source and target paths plus defined columns.
 */
using static TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel
{
    /// <summary>
    /// 装箱单模板导出
    /// </summary>
    public interface IPacketAppManger
    {
        ResultOutput PacketExcel(string sourceFilePath, List<UdColumn> definelist, string newFilePath);

        /// <summary>
        /// The detail export adds the IsMaterial and IsProcedure switches.
        /// </summary>
        ResultOutput PacketDetailExcel(string sourceFilePath, bool IsMaterial, bool IsProcedure, List<UdColumn> definelist, string newFilePath);
    }
}
