/*
 * Pairs a print option number with its display text and supplies the fixed set of options: 0 for
 * no printing, and 1 to 10 for that many items per row. GetSerialPrintDto returns the options as
 * objects, and GetSerialPrint returns them as one text string. Both hold the same eleven entries,
 * so a change to one needs the same change to the other.
 */
using Galbenia.Web.Ajax;
using System.Collections.Generic;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    [EntityClass(LowerCaseKey = true)]
    public class SerialPrintDto
    {
        /// <summary>
        /// 打印序号列表
        /// </summary>
        public int PrintId { get; set; }
        /// <summary>
        /// 打印序号列表文本
        /// </summary>
        public string PrintText { get; set; }

        /// <summary>
        /// Builds a new list on each call, so a caller can change it without affecting later calls.
        /// PrintId equals the per-row count; for example, PrintId 3 gives "3个/行".
        /// </summary>
        public static List<SerialPrintDto> GetSerialPrintDto()
        {
            var printArray = new List<SerialPrintDto>();
            printArray.Add(new SerialPrintDto { PrintId = 0, PrintText = "不打印" });
            printArray.Add(new SerialPrintDto { PrintId = 1, PrintText = "1个/行" });
            printArray.Add(new SerialPrintDto { PrintId = 2, PrintText = "2个/行" });
            printArray.Add(new SerialPrintDto { PrintId = 3, PrintText = "3个/行" });
            printArray.Add(new SerialPrintDto { PrintId = 4, PrintText = "4个/行" });
            printArray.Add(new SerialPrintDto { PrintId = 5, PrintText = "5个/行" });
            printArray.Add(new SerialPrintDto { PrintId = 6, PrintText = "6个/行" });
            printArray.Add(new SerialPrintDto { PrintId = 7, PrintText = "7个/行" });
            printArray.Add(new SerialPrintDto { PrintId = 8, PrintText = "8个/行" });
            printArray.Add(new SerialPrintDto { PrintId = 9, PrintText = "9个/行" });
            printArray.Add(new SerialPrintDto { PrintId = 10, PrintText = "10个/行" });
            return printArray;
        }

        public static string GetSerialPrint()
        {
            // Entries are comma-separated id=text pairs, in the same order as the list above.
            return "0=不打印,1=1个/行,2=2个/行,3=3个/行,4=4个/行,5=5个/行,6=6个/行,7=7个/行,8=8个/行,9=9个/行,10=10个/行";
        }
    }
}
