/*
 * Request for deleting quality-check scheme entries, each detail naming a PQSId, PID and PQID.
 */
using TelriDor.Web.FrameWorks.Dtos;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.QcOption
{
    public class DeleteQcOptionInput
    {
        /// <summary>
        /// Starts as an empty list, so a new input never has null Details.
        /// </summary>
        public List<DeleteQcOptionDetails> Details { get; set; } = new List<DeleteQcOptionDetails>();
    }

    public class DeleteQcOptionDetails
    {
        public string PQSId { get; set; }

        public int PID { get; set; }

        public int PQID { get; set; }
    }
}
