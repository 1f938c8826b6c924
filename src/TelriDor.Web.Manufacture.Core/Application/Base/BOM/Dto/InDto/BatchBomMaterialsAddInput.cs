/*
 * Serializable input pairing an Ids string with a list of BOM detail rows for a batch material
 * add.
 */
using System;
using System.Collections.Generic;


namespace TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.InDto
{
    [Serializable]
    public class BatchBomMaterialsAddInput
    {
        public string Ids
        {
            get;
            set;
        }

        public List<BomDetailInPutDto> Datas
        {
            get;
            set;
        }
    }
}
