/*
 * Print style list row that identifies a style by SysID, SysRow and StyleID, without the layout
 * settings that PrintStyleModel carries.
 */
namespace TelriDor.VelraLia.Dto.Model
{
    /// <summary>
    /// PrintStyleList
    /// </summary>
    public class PrintStyleListModel
    {
        public int SysID { get; set; }

        public int SysRow { get; set; }

        public string BillType { get; set; }

        public string StyleID { get; set; }

        public string StyleName { get; set; }

        public string PaperID { get; set; }
    }
}
