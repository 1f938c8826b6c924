using TelriDor.VelraLia.Descriptor;

namespace TelriDor.VelraLia.Dto.Output.System
{
    /// <summary>
    /// 获取打印方式、样式设置配置输出参数
    /// </summary>
    public class GetPrintStyleConfigOutputDto
    {
        /// <summary>
        /// Both sections are created up front, so a new instance always carries every default
        /// setting.
        /// </summary>
        public GetPrintStyleConfigOutputDto()
        {
            PrinterConfig = new PrinterConfigData();
            BillPrintConfig = new BillPrintConfigData();
        }
        public PrinterConfigData PrinterConfig { get; set; }
        public BillPrintConfigData BillPrintConfig { get; set; }
    }

    /// <summary>
    /// 打印机设置
    /// </summary>
    public class PrinterConfigData
    {
        /// <summary>
        /// 打印方式;1蓝牙 2浏览器 3局点局域
        /// </summary>
        public string PrintWay { get; set; } = "";
        /// <summary>
        /// 打印机类型zjiang8310（默认）;DascomDPP-3530;
        /// </summary>
        public string PrinterType { get; set; } = "";
        /// <summary>
        /// 选择的蓝牙打印机名称
        /// </summary>
        public string BluetoothDeviceName { get; set; } = "";
        /// <summary>
        /// 选择的蓝牙打印机MAC地址
        /// </summary>
        public string BluetoothDeviceAddress { get; set; } = "";
        /// <summary>
        /// 热敏打印机编码为GBK
        /// </summary>
        public string PrintEncode { get; set; } = "";
        /// <summary>
        /// 打印纸选择;58mm（默认）;80mm;
        /// </summary>
        public string PrintPaper { get; set; } = "";
        /// <summary>
        /// 打印功能：打印份数（单据联数）
        /// </summary>
        public string PrintNumber { get; set; } = "1";
        /// <summary>
        /// 打印功能：打印后自动走纸切纸
        /// </summary>
        public string PrintAutoCutPaper { get; set; } = "0";
        /// <summary>
        /// 局域打印机名字
        /// </summary>
        public string DascomDeviceName { get; set; } = "";
        /// <summary>
        /// 局域打印机MAC地址
        /// </summary>
        public string DascomDeviceAddress { get; set; } = "";
        /// <summary>
        /// 局域打印机纸张高度；默认12
        /// </summary>
        public string DascomPrintPageHeight { get; set; } = "";
    }

    /// <summary>
    /// 单据设置
    /// </summary>
    public class BillPrintConfigData
    {
        /// <summary>
        /// 快开时打印0不打印（默认）,1 打印
        /// </summary>
        public string PrintOfQuick { get; set; } = "0";
        /// <summary>
        /// 单据提交时打印0不打印（默认）,1 打印
        /// </summary>
        public string PrintBySubmitBill { get; set; } = "0";
    }
}
