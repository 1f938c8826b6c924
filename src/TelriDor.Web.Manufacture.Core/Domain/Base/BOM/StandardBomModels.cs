/*
 * Shapes exchanged when editing a standard BOM. StandardBomEditModel extends the BOM header entity
 * with display names, unit data and the list of detail lines, and each line extends the BOM detail
 * entity. StandardBomEditRequest adds the active type and attaches the header and detail
 * validators. Those validators read BomCode, BomName, PID, Qty and FixedTime, and for each line
 * its __RowIndex, PID, Qty, LossRate and RequireQty. StandardBomEditResponse returns a code, a
 * message and an error list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Manufacture.Core.Entitys;

namespace TelriDor.Web.Manufacture.Core.Domain.Base.BOM
{
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class StandardBomEditModel : Bas_BomIndex_Entity
    {
        public int OriginPID { get; set; }
        public string OriginCode { get; set; }
        public string MakerName { get; set; }
        public string ReviserName { get; set; }
        public string AuditorName { get; set; }
        public string UserCode { get; set; }
        public string PFName { get; set; }
        public string BomTypeItemName { get; set; }

        /// <summary>  基本单位Id </summary>
        public int BaseUnitId { get; set; }
        /// <summary> 单位  </summary>
        public string Unitfullname { get; set; }
        public string Unit { get; set; }


        public int ItemTypeid { get; set; }

        /// <summary>
        /// Detail lines; the detail validator rejects the request when this is null or empty.
        /// </summary>
        public List<StandardBomEditDetailsModel> Details { get; set; }
    }
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class StandardBomEditDetailsModel : Bas_BomDetail_Entity
    {
        /// <summary>
        /// Zero-based position of the line; the detail validator adds one to report the row number.
        /// </summary>
        public int __RowIndex { get; set; }
         
        public string UserCode { get; set; }
        public string FullName { get; set; }

        /// <summary>  基本单位Id </summary>
        public int BaseUnitId { get; set; }
        /// <summary> 单位  </summary>
        public string Unitfullname { get; set; }
        public string Unit { get; set; }
    }

    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    [Validator(typeof(StandardBomValidator))]
    [Validator(typeof(StandardBomDetailValidator))]
    public class StandardBomEditRequest : StandardBomEditModel
    {
        public int ActiveType { get; set; }
    }



    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class StandardBomEditResponse : ResultInfo
    {
        /// <summary>
        /// List of validation errors carried alongside Code and Msg.
        /// </summary>
        public List<ValidationError> Errors { get; set; }

        public StandardBomEditResponse()
        { }

        public StandardBomEditResponse(string code, string msg)
        {
            Code = code; Msg = msg;
        }
    }
}
