/*
 * Print layout of a bill: BillFieldModel lists for Header, Body and Footer, plus a
 * Print_PaperModel holding paper width, side padding and a combination flag.
 */
using System.Collections.Generic;

namespace TelriDor.VelraLia.Dto.Model
{
    public class PrintStyleOfBillFieldModel
    {
        /// <summary>
        /// The constructor fills all four members, so a new instance has empty lists and a default
        /// paper object instead of nulls.
        /// </summary>
        public PrintStyleOfBillFieldModel() {
            this.Header = new List<BillFieldModel>();
            this.Body = new List<BillFieldModel>();
            this.Footer = new List<BillFieldModel>();
            this.PaperOpt = new Print_PaperModel();
        }
        public List<BillFieldModel> Header { get; set; }

        public List<BillFieldModel> Body { get; set; }

        public List<BillFieldModel> Footer { get; set; }

        public Print_PaperModel PaperOpt { get; set; }
    }

    public class Print_PaperModel
    {
        public string PaperID { get; set; }

        public string PaperName { get; set; }

        public int Width { get; set; }

        public int PaddingLeftRight { get; set; }

        public bool CombinationTag { get; set; }
    }
}
