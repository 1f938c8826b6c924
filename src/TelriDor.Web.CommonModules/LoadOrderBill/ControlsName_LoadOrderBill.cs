/*
 * Serializable holder for the labels a provider's Settings returns; BindContext copies each one
 * into the script context.
 */
using System;

namespace TelriDor.Web.CommonModules.LoadOrderBill
{
    [Serializable]
    public class ControlsName_LoadOrderBill : IEntity, IModel
    {
        public String PageTitle { get; set; }
        public string KFullname { get; set; }
        public string ReachDateName { get; set; }
        public string QtyName { get; set; }
        public string NoCompleteQtyName { get; set; }
    }
}
