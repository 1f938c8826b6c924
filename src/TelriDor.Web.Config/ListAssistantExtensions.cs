/*
 * Renders a quantity as text in packaging units, splitting it greedily from the largest conversion
 * rate down. Each positive-rate unit takes as many whole units as fit and passes the remainder on.
 * Every number is formatted with the tenant's Qty digit settings from DigitConfigSetting, and unit
 * texts are joined with no separator.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.Config
{
    public static class ListAssistantExtensions
    {
        //修改一：根据换算比例从大到小排序
        //修改二：换算比例为0的单位不计算
        //例如：数量为：144，包装单位设置 大单位 箱，换算比例 12，小单位 包，换算比例 1
        //未修改前：显示为：12箱12包，因为换算比例非空，所以12包也显示
        public static string ConvertAssistant(this List<Assistant> list, decimal qty)
        {
            if (list == null) return string.Empty;
            if (list.Count <= 0) return string.Empty;
            var assistList = list.OrderByDescending(item => item.AssistantUnitRate).ToList();//根据换算比例从大到小排序
            var surplusqty = qty;// 剩余数量
            StringBuilder builder = new StringBuilder();
            int index = 0; // 列表索引
            foreach (var assistant in assistList)
            {
                var rate = assistant.AssistantUnitRate;
                // Units with a zero or negative rate are skipped and do not advance index, so the
                // last-unit check counts only positive rates.
                if (rate <= 0) continue;
                index++;
                // A quantity of zero or below produces an empty string, as do a null or empty
                // list.
                if (surplusqty <= 0)
                    break;
                // Example: qty 150 with box rate 12 and pack rate 1 gives 12 boxes and a remainder
                // of 6, then the pack prints 6, giving "12箱6包"; with qty 144 the remainder is 0
                // and the loop stops after "12箱".
                var incountres = System.Math.Floor(surplusqty / rate); // 可换算成包装单位值
                var remainder = surplusqty % rate; // 小单位余数
                // The last positive-rate unit in the sorted list takes whatever is left as is,
                // decimals included, not just the whole-unit count.
                if (assistList.Count(a => a.AssistantUnitRate > 0) == index)
                {
                    builder.Append(string.Format("{0}{1}", DigitConfigSetting.FormaDigit(surplusqty, DigitType.Qty), assistant.AssistantUnit));
                }
                else
                {
                    if (incountres > 0)
                    {
                        builder.Append(string.Format("{0}{1}", DigitConfigSetting.FormaDigit(incountres, DigitType.Qty), assistant.AssistantUnit));
                    }
                    if (remainder <= 0)
                        break;
                    else
                    {
                        surplusqty = remainder;
                    }
                }
            }
            return builder.ToString();
        }
    }
}
