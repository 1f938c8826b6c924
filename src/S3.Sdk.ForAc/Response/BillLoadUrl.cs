/*
 * Holds a bill's name, type, address and window size, as returned by GetLoadUrl.
 */
namespace S3.Sdk.ForAc.Response
{
    public class BillLoadUrl
    {
        public BillLoadUrl(string billName, int billType, string url, int width, int height)
        {
            BillName = billName;
            BillType = billType;
            Url = url;
            Width = width;
            Height = height;
        }

        public string BillName { get; set; }
        public int BillType { get; set; }
        public string Url { get; set; }
        /// <summary>
        /// The only constructor always assigns Width and Height, so these 1150 and 800 initializers
        /// are overwritten; new BillLoadUrl("a", 1, "u", 0, 0) ends with Width 0.
        /// </summary>
        public int Width { get; set; } = 1150;
        public int Height { get; set; } = 800;
    }
}
