/*
 * Print style payload of layout integers plus StyleJson; it does not extend PubReqDataModel, so it
 * carries no login or database fields.
 */
using System;

namespace TelriDor.VelraLia.Dto.Input.System
{
    public class PrintStyleInputDto
    {
        public string Type { get; set; }

        public string SysID { get; set; }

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
        /// <summary>
        /// Starts as an empty string rather than null when left unset.
        /// </summary>
        public string Comment { get; set; } = "";
    }
}
