/*
 * Holds a CargoID and Kid pair with their full names. The strings start empty rather than null,
 * and the class is marked Serializable and partial.
 */
using Galbenia.Web.Ajax;
using System;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    [Serializable()]
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public partial class CargoStockDto
    {
        public int CargoID { get; set; } = 0;
        public string CargoFullName { get; set; } = "";
        public int Kid { get; set; } = 0;
        public string Kfullname { get; set; } = "";
    }
}
