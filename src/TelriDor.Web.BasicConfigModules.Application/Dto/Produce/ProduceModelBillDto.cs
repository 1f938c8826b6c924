/*
 * Defines the data moved in and out for a production model bill: a save input with its detail
 * lines, a read output whose lines add code, name, unit and quantities, and an input for creating
 * a draft from a model. Each input maps to its domain entity, and each output is filled from one.
 * The Details lists are public fields set to empty lists, so a new instance never starts with a
 * null list.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using Galbenia;
using Galbenia.Web.Ajax;
using Galbenia.AutoMappers;
using TelriDor.Web.BasicConfigModules.Domain.Model.Produce;


namespace TelriDor.Web.BasicConfigModules.Application.Dto.Produce
{
    /// <summary>
    /// Save input for a model, whose Details lines each carry PID, Qty and ShowOrder.
    /// </summary>
    [CreateMapTo(typeof(ProduceModelBillInputEntity))]
    public class ProduceModelBillInput
    {
        public int ProduceModelID { get; set; }

        public string ProduceModelName { get; set; }

        public int PID { get; set; }

        public string Comment { get; set; }

        public int Deleted { get; set; }

        /// <summary>
        /// A field rather than a property, initialised to an empty list so callers can add lines
        /// without creating it first.
        /// </summary>
        public List<ProduceModelBillInputDetail> Details = new List<ProduceModelBillInputDetail>();
        
    }

    [CreateMapTo(typeof(ProduceModelBillInputDetailEntity))]
    public class ProduceModelBillInputDetail
    {
        public int ProduceModelID { get; set; }

        public int PID { get; set; }

        public decimal Qty { get; set; }

        public int ShowOrder { get; set; }
    }



    /// <summary>
    /// Filled from ProduceModelBillOutputEntity with lower-case keys, and its Details list also
    /// starts empty.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    [CreateMapFrom(true, typeof(ProduceModelBillOutputEntity))]
    public class ProduceModelBillOutput
    {
        public int ProduceModelID { get; set; }

        public string ProduceModelName { get; set; }

        public int PID { get; set; }

        public string FullName { get; set; }

        public string Comment { get; set; }

        public List<ProduceModelBillDetailOutput> Details = new List<ProduceModelBillDetailOutput>();

    }

    [EntityClass(LowerCaseKey = true)]
    [CreateMapFrom(true, typeof(ProduceModelBillDetailOutputEntity))]
    public class ProduceModelBillDetailOutput
    {       
        public int ProduceModelID { get; set; }

        public int PID { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public string Unit { get; set; }

        public decimal Qty { get; set; }

        public decimal KCQty { get; set; }

        public int ShowOrder { get; set; }
    }



    /// <summary>
    /// Draft request built from a model. KinID and KoutID pass through as given, and Details lists
    /// PID and Qty pairs.
    /// </summary>
    [CreateMapTo(typeof(ProduceModelCreateDraftInputEntity))]
    public class ProduceModelCreateDraftInput 
    {
        public int ProduceModelID { get; set; }

        public string ProduceModelName { get; set; }

        public int PID { get; set; }

        public int KinID { get; set; }

        public int KoutID { get; set; }

        public string Comment { get; set; }

        public decimal Scl { get; set; }

        public bool IsPack { get; set; }

        public List<ProduceModelCreateDraftDetailsInput> Details = new List<ProduceModelCreateDraftDetailsInput>();       
        
    }

    [CreateMapTo(typeof(ProduceModelCreateDraftDetailsInputEntity))]
    public class ProduceModelCreateDraftDetailsInput
    {
        public int PID { get; set; }

        public decimal Qty { get; set; }

    }
}
