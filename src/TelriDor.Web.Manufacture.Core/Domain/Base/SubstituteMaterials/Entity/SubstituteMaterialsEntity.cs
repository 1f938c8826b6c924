/*
 * Holds a substitute-material header together with its Detail and BomDetail lists, which the
 * domain service saves in one transaction. On save, Creater, Reviser and ModifyTime are not read:
 * the user comes from the session and the time from the clock. When Scopeofapplication is true,
 * BomDetail is replaced with an empty list before it is sent.
 */
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.SubstituteMaterials.Entity
{
   public class SubstituteMaterialsEntity
    {
        public long RefId { get; set; }

        public bool ScopeOfStype { get; set; }

        public string RelationshipCode { get; set; }

        public int OriginalPid { get; set; }
       
        public bool Scopeofapplication { get; set; }

        public int ItemId { get; set; }

        public string Explain { get; set; }

        public string Comment { get; set; }

        public string Creater { get; set; }

        public string Reviser { get; set; }

        public string ModifyTime { get; set; }
        public List<SubstituteMaterialsDetailEntity> Detail { get; set; }

        public List<SubstituteMaterialsBomEntity> BomDetail { get; set; }
    }
}
