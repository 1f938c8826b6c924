/*
 * Settings object handed to Compute, which stores it on its entity; holds one integer,
 * ExpandLevel.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadeDoneComputing
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SelfMadeDoneComputingConfig : TelriDor.IEntity
    {
        public int ExpandLevel { get; set; }
    }
}
