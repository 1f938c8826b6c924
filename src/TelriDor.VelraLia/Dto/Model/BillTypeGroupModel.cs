/*
 * Recursive bill type node that Json.NET writes as id, value, title and children.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelriDor.VelraLia.Dto.Model
{
    public class BillTypeGroupModel
    {
        public BillTypeGroupModel() 
        {
            // Children starts as an empty list, so a leaf node serializes as an empty array rather
            // than null.
            this.Children = new List<BillTypeGroupModel>();
        }
        [JsonProperty("id")]
        public int BillTypeId { get; set; }
        [JsonProperty("value")]
        public string BillType { get; set; }
        [JsonProperty("title")]
        public string BillName { get; set; }

        [JsonProperty("children")]
        public virtual List<BillTypeGroupModel> Children { get; set; }
    }
}
