/*
 * Plain row with an IsStart flag, an Index, a Kids string and code, name and ParID text, with no
 * logic.
 */
namespace TelriDor.Web.BasicConfigModules.Domain.Model.Stock {
    using System;
    using System.ComponentModel.DataAnnotations;
    using Galbenia.Web.Ajax;

    public class NegativeStockEntity {

        public bool IsStart { get; set; }

        public int Index { get; set; }

        public string Kids { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public string ParID { get; set; }
    }
}
