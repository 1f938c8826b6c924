/*
 * Holds a bill's name, type and load URL together with a window width and height. The size
 * defaults to 1150 by 800 unless the five-argument constructor sets it.
 */
using Galbenia.Web.Ajax;

namespace TelriDor.Web.CommonModules.Selectors
{
    /// <summary>
    /// 单据加载路径
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class BillLoadUrl
    {
        public int Width { get; set; } = 1150;
        public int Height { get; set; } = 800;

        /// <summary>
        /// Leaves Width and Height at their 1150 and 800 initial values.
        /// </summary>
        public BillLoadUrl(string billName, int billType, string url)
        {
            this.BillName = billName;
            this.BillType = billType;
            this.Url = url;

        }

        public BillLoadUrl(string billName, int billType, string url, int width, int height)
        {
            this.BillName = billName;
            this.BillType = billType;
            this.Url = url;
            this.Width = width;
            this.Height = height;
        }

        public string BillName { get; set; }
        public int BillType { get; set; }
        public string Url { get; set; }
    }
}
