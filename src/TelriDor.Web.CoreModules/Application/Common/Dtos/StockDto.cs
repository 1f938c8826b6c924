/*
 * Pairs Kid with Kfullname, tagged EntityClass(LowerCaseKey = true) like the other DTOs here. It
 * has no behaviour of its own.
 */
using Galbenia.Web.Ajax;
using TelriDor.Data;
using TelriDor.Dependency;
using TelriDor.Web.CoreModules.Core.Buy.BillCommom;
using TelriDor.Web.FrameWorks.Billings.Dtos;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Common.Dtos
{
    [Galbenia.Web.Ajax.EntityClass(LowerCaseKey = true)]
    public class StockDto
    {
       public int Kid { get; set; }
       public string Kfullname { get; set; }
    }
}
