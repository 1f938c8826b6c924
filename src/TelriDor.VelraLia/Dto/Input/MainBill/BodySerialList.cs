/*
 * One serial-number entry for a bill body row, matched to that row by RowNum; Comment1 and
 * Comment2 default to empty strings, so they serialize as "" rather than null when unset.
 */
namespace TelriDor.VelraLia.Dto.Input.MainBill
{
    public class BodySerialList
    {
        /// <summary>
        /// 行序号
        /// </summary>
        public string RowNum
        {
            get;
            set;
        }

        /// <summary>
        /// 序列号编码
        /// </summary>
        public string Serial
        {
            get;
            set;
        }

        /// <summary>
        /// 序列分组1
        /// </summary>
        public string Comment1
        {
            get;
            set;
        } = "";

        /// <summary>
        /// 序列分组2
        /// </summary>
        public string Comment2
        {
            get;
            set;
        } = "";

    }
}
