/*
 * Full stored print style. It shares most of PrintStyleInputDto's fields but types SysID as int,
 * adds SysRow and StyleID, and has no Type or Comment.
 */
namespace TelriDor.VelraLia.Dto.Model
{
    public class PrintStyleModel
    {
        public int SysID { get; set; }

        public int SysRow { get; set; }

        public string StyleID { get; set; }

        public string StyleName { get; set; }

        public string BillType { get; set; }

        public string PaperID { get; set; }

        public int LineSpacing { get; set; }

        public int Padding { get; set; }

        public int TopMargin { get; set; }

        public int BottomMargin { get; set; }

        public int PrintTable { get; set; }

        public int PrintCombination { get; set; }

        public int BodyFixedRows { get; set; }

        public string StyleJson { get; set; }
    }
}
