using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Core.Import.Model.SelfMade
{
    /// <summary>
    /// Marked Serializable, and carrying an entity attribute that sets LowerCaseKey to true, so
    /// that the Galbenia.Web Ajax layer can exchange it. Renaming the public fields changes the keys
    /// that the client sees.
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SubcontractTaskDetailModel
    {
        /// <summary>
        /// Public fields rather than properties, which is the shape this entity class exposes to
        /// the Ajax layer.
        /// </summary>
        public List<SubcontractTaskProductDetailModel> SubcontractTaskProductDetailList;
        public List<SubcontractTaskMaterialDetailModel> SubcontractTaskMaterialDetailList;

        /// <summary>
        /// Both lists are created empty here, so callers can add rows straight away without null
        /// checks.
        /// </summary>
        public SubcontractTaskDetailModel()
        {
            SubcontractTaskProductDetailList = new List<SubcontractTaskProductDetailModel>();
            SubcontractTaskMaterialDetailList = new List<SubcontractTaskMaterialDetailModel>();
        }
    }
}
