/*
 * Top-level bill type group that holds BillTypeGroupModel children and is written by Json.NET as
 * title, value, expand and children.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TelriDor.VelraLia.Dto.Model
{
    public class BillTypeTeamModel
    {
        public BillTypeTeamModel()
        {
            // Children starts empty, so it serializes as an array rather than null.
            this.Children = new List<BillTypeGroupModel>();
        }
        [JsonProperty("title")]
        public string ClassName { get; set; }
        [JsonProperty("value")]
        public string ClassID { get; set; }
        /// <summary>
        /// JsonIgnore keeps BillTypes out of the JSON output.
        /// </summary>
        [JsonIgnore]
        public string BillTypes { get; set; }
        [JsonProperty("expand")]
        public bool Expand { get; set; } = true;

        [JsonProperty("children")]
        public virtual List<BillTypeGroupModel> Children { get; set; }
    }
}
