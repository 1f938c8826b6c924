/*
 * Page parameters for the substitute materials edit page, passing BOM detail ids as one string.
 */
using System;
using TelriDor.Web.Core.Pages;


namespace TelriDor.Web.Manufacture.Core.Domain.Base.BOM
{
    [Serializable]
    public class SubstituteMaterialsEditParams : PageBaseParams
    {
         /// <summary>
        /// Bom明细ids
        /// </summary>
        public string BomIDS { get; set; }
    }
}
