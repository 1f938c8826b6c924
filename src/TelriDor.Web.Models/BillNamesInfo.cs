/*
 * Serializable record holding a bill type's number, name, module, sort key and the names of its
 * index, detail, user-defined and serial tables.
 */
using Galbenia.Web.Ajax;
using System;

namespace TelriDor.Web.Models
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class BillNamesInfo
    {
        public int BillType { get; set; }
        /// <summary>
        /// Each string property starts as an empty string rather than null, so unset values read as
        /// "".
        /// </summary>
        public string BillName { get; set; } = "";
        public string BillModule { get; set; } = "";
        public string BillModuleName { get; set; } = "";
        public string SortId { get; set; } = "";
        public string IndexTable { get; set; } = "";
        public string DetailTable { get; set; } = "";
        public string UserDefineIndexTable { get; set; } = "";
        public string UserDefineDetailTable { get; set; } = "";
        public string SerialDetailTable { get; set; } = "";
    }
}
