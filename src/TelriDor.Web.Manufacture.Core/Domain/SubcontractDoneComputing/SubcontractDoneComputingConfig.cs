/*
 * Holds one integer setting, ExpandLevel, in a serializable class marked as an entity, model and
 * DTO.
 */
using System;
using Galbenia.Web.Ajax;
using TelriDor;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractDoneComputing.Entity;

namespace TelriDor.Web.Manufacture.Core.Domain.SubcontractDoneComputing
{
    [EntityClass(LowerCaseKey = true)]
    [Serializable]
    public class SubcontractDoneComputingConfig : IEntity, IModel, IDto
    {
        /// <summary>
        /// Defaults to zero when not assigned, because it has no initializer.
        /// </summary>
        public int ExpandLevel { get; set; }

    }
}
