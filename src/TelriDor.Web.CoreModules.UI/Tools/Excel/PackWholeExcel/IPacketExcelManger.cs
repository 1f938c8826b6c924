/*
 * Contract for building packing-list Excel templates: each call takes a source path, user-defined
 * columns and a new path, and returns a ResultOutput.
 */
using static TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PackWholeExcel
{
    /// <summary>
    /// 装箱单模板导出
    /// </summary>
    public interface IPacketExcelManger
    {
        ResultOutput PackExcelTemplate(int ExcelType, string sourceFilePath, List<UdColumn> definelist, string newFilePath);

        /// <summary>
        /// The detail variant also takes the separate IsMaterial and IsProcedure switches.
        /// </summary>
        ResultOutput PackExcelDetailTemplate(int ExcelType, string sourceFilePath, bool IsMaterial, bool IsProcedure, List<UdColumn> definelist, string newFilePath);
    }
}
