/*
 * Plain data class for rows of a stock check summary, with settable properties and no logic. It
 * holds int ids, string names and units, and decimal quantities and amounts. Being partial, it may
 * gain members from other declarations. A list of customassistantunits can hang off each row.
 */
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Stocks.StockCheckBill.Domain
{
   public partial class StockCheckHZEntity
    {
       public int pid { get; set; }
       public string usercode { get; set; }
       public string fullname { get; set; }
       public long BillNumberId { get; set; }
       public decimal stockQty { get; set; }
       public decimal qty { get; set; }

       public decimal QtyMoney { get; set; }
       public decimal countmoeny { get; set; }

       public decimal checkqty { get; set; }
       public string BillCode { get; set; }
       public decimal CountQty { get; set; }

       public decimal nQty { get; set; }

       public decimal checkNqty { get; set; }
       public decimal CountnQty { get; set; }

       public int ItemID { get; set; }
       public int cargoid { get; set; }
       public int GoodsNumber { get; set; }
       public int nid { get; set; }
       
       public string cargofullname { get; set; }
       public string unit {get;set;}
       public string floatunti {get;set;}
       public string munit {get;set;}
       /// <summary>
       /// Unlike floatqty, this is a string, so it can carry text that is not a plain number.
       /// </summary>
       public string stockfloatqty {get;set;}
       public string itemname {get;set;}
       public decimal floatqty {get;set;}
       public decimal mqty { get; set; }
       public decimal stockmqty { get; set; }
       public decimal countmqty { get; set; }

       /// <summary>
       /// The list is not initialized here, so it stays null until a caller assigns it.
       /// </summary>
       public List<customassistantunits> customassistantunits { get; set; }
    }
}
