/*
 * Adds a custom assistant unit string and list to the purchase detail line and marks the type
 * serializable.
 */
using System;
using System.Collections.Generic;


namespace TelriDor.Web.Models.Bill.BuyModules
{
    [Serializable]
    [Galbenia.Web.Ajax.EntityClassAttribute(LowerCaseKey = true)]
    public class BuyModules_DetailsBaseDto : BuyModules_DetailsBaseModel, IDto
    {

        public string CustomAssistantUnit { get; set; }

        public IList<Assistant> CustomAssistantUnits { get; set; }
    }
}
