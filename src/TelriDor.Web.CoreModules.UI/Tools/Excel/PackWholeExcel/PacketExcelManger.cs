/*
 * Hands Excel template packing to a bill-specific IPacketAppManger resolved by name from the IoC
 * container. BillTypeStr turns the integer Excel type into a bill type string, and the suffix
 * _PacketExcel is added to form the service name. The resolved instance does the actual work, and
 * its ResultOutput is returned unchanged. Each call resolves a fresh disposable wrapper and
 * releases it when the call ends.
 */
using System;
using System.Collections.Generic;
using Galbenia.Dependency;
using TelriDor;
using static TelriDor.Web.CoreModules.UI.Tools.Excel.Import.PacketColumnList;
using TelriDor.Web.CoreModules.UI.Tools.Excel.PacketWholeExcel;
using TelriDor.Web.Core.Billings.ValueHandlers;
using TelriDor.Web.Models;
namespace TelriDor.Web.CoreModules.UI.Tools.Excel.PackWholeExcel
{
    public class PacketExcelManger : IPacketExcelManger, ITransientDependency
    {
        #region property

        public ILogger Logger { get; set; } = NullLogger.Instance;
        public IIocManager iocManager { get; set; }
        public IObjectMemberNullValueHandler ValueHandler { get; set; }
        #endregion

        /// <summary>
        /// The container is kept for the per-call named resolution in both pack methods.
        /// </summary>
        public PacketExcelManger(IIocManager ioc)
        {
            iocManager = ioc;
        }

        #region 打包整表导出
        /// <summary>
        /// 打包整表导出
        /// </summary>
        /// <param name="ExcelType"></param>
        /// <param name="sourceFilePath">excel文件保存路径</param>
        /// <param name="definelist">要生成的用户自定义字段列表</param>
        /// <param name="newFilePath">新文件名</param>
        public ResultOutput PackExcelTemplate(int ExcelType, string sourceFilePath, List<UdColumn> definelist, string newFilePath)
        {
            // The name must match an IocServiceNamed value exactly; PacketSubcontractExpenseBill,
            // for example, is registered as SUBCONTRACT_FEEBILL_VCHTYPE_PacketExcel.
            var filename = BillTypeStr(ExcelType) + "_PacketExcel";
            using (var packetManager = iocManager.ResolveAsDisposable<IPacketAppManger>(filename))
            {
                // A resolution that yields no object is reported as a FatalException naming the
                // interface method that would have been called.
                if (packetManager.Object == null)
                {
                    throw new FatalException(string.Format("应用程序调用时产生错误！方法来源：{0}", "IPacketAppManger.PacketExcel"));
                }
                return packetManager.Object.PacketExcel(sourceFilePath, definelist, newFilePath);
            }
        }

        /// <summary>
        /// Uses the same lookup as PackExcelTemplate, but forwards the material and procedure flags
        /// to PacketDetailExcel.
        /// </summary>
        public ResultOutput PackExcelDetailTemplate(int ExcelType, string sourceFilePath,bool IsMaterial, bool IsProcedure, List<UdColumn> definelist, string newFilePath)
        {
            var filename = BillTypeStr(ExcelType) + "_PacketExcel";
            using (var packetManager = iocManager.ResolveAsDisposable<IPacketAppManger>(filename))
            {
                if (packetManager.Object == null)
                {
                    throw new FatalException(string.Format("应用程序调用时产生错误！方法来源：{0}", "IPacketAppManger.PacketDetailExcel"));
                }
                return packetManager.Object.PacketDetailExcel(sourceFilePath, IsMaterial,IsProcedure, definelist, newFilePath);
            }
        } 
        #endregion

   
        /// <summary>
        /// Codes in the same case share a name, so 1035 and 701001 both select the self-made task
        /// bill. Any unlisted code yields an empty string, which makes the service name just
        /// _PacketExcel.
        /// </summary>
        public string BillTypeStr(int ExcelType)
        {
            string typeStr = "";
            switch (ExcelType)
            {
                case 1035: case 701001:
                    typeStr = BillType.SELFMADE_TASKBILL_VCHTYPE.ToString();
                    break;
                case 1036:case 801001:
                    typeStr = BillType.SUBCONTRACT_TASKBILL_VCHTYPE.ToString();
                    break;
                case 1037:
                    typeStr = BillType.SUBCONTRACT_FEEBILL_VCHTYPE.ToString();
                    break;
                case 1013:
                    typeStr = "STANDARADBOM_IMPORT";
                    break;
                case 2015:
                    typeStr = "QcItem";
                    break;
            }
            return typeStr;
        }
    }
}
