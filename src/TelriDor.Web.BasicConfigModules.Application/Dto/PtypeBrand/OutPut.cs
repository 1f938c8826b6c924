/*
 * Returns the result of saving a brand and carries a start-or-stop request for several brand ids.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.FrameWorks.Dtos;

using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.PtypeBrand
{
    [EntityClass(LowerCaseKey = true)]
    public class SavePtypeBrandOutPut
    {
        /// <summary>
        /// "SUCCESS" applies only to objects built with new. Result assigns code, which defaults to
        /// "", so Result(3, "ok") returns Code "".
        /// </summary>
        public string Code { get; set; } = "SUCCESS";

        public int Id{ get; set; }
        public string Message{ get; set; }
                
        public static SavePtypeBrandOutPut Result(int id, string message,string code="")
        {
            return new SavePtypeBrandOutPut() 
            { 
                Code =code,
                Id =id,
                Message =message,
               
            };
        }
    }

    public class StartOrStopInput : BillEntityDto
    {
        /// <summary>
        /// All ids travel together in one string.
        /// </summary>
        public string StartedOrStopedTypeIds { get; set; }
        public int IsStart { get; set; }     
    }


}
