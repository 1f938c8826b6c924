/*
 * Carries the filter values of the quality-check option list page, all as strings, and is marked
 * serializable and implements IPageParams so the page framework can accept and store it.
 */
using System;
namespace TelriDor.Web.BasicConfigModules.Base.QcOption.Dtos
{
    [Serializable]
    public class QcOptionListPageParam : Web.Core.Pages.IPageParams
    {
        public String PID { get; set; }
        public String PCID { get; set; }
        public String BrandID { get; set; }
        public String StockTypeID { get; set; }
        public String UserCode { get; set; }
        public String SptFullName { get; set; }
        public String EntryCode { get; set; }
        public String PyCode { get; set; }
        public String Standard { get; set; }
        public String Type { get; set; }
        public String ProducingArea { get; set; }
    }
}
