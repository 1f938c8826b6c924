/*
 * Groups one Btype record with its assist, credit, user-defined and picture parts and a list of
 * contacts into a single aggregate root.
 */
using System;
using System.Collections.Generic;
using TelriDor.Web.BasicConfigModules.Domain.BaseModel;
using TelriDor.Web.FrameWorks.Mapping;

namespace TelriDor.Web.BasicConfigModules.Domain.Model.Btype
{
    public class BtypeEntity : AggregateRoot
    {
        public List<TB_Bas_BType_LinkMan_Entity> Contacts { get; set; }

        /// <summary>
        /// ScanPropertyMap marks only the five part properties; Contacts, ImgRandom and BaseGuid
        /// carry no such attribute.
        /// </summary>
        [ScanPropertyMap]
        public TB_Bas_BType_Entity Btype { get; set; }

        [ScanPropertyMap]
        public TB_Bas_BType_Assist_Entity Btype_Assist { get; set; }

        [ScanPropertyMap]
        public TB_Bas_Btype_Credit_Entity Btype_Credit { get; set; }

        [ScanPropertyMap]
        public TB_Bas_BType_UserDefine_Entity Bas_BType_UserDefine { get; set; }

        [ScanPropertyMap]
        public TB_Bas_BType_Picture_Entity Bas_Btype_Picture { get; set; }

        public String ImgRandom { get; set; }

        public String BaseGuid { get; set; }
    }
}
