/*
 * Page main object for loading a self-made material bill in all-modify mode. It inherits every
 * member of SelfMadeMeterialBillIndex_LoadBillDto and adds none, so it differs from that type only
 * by name.
 */
using Galbenia.Web.Ajax;
using System;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Attributes;
using DisplayAttribute = TelriDor.Web.Models.Attributes.DisplayAttribute;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial
{
    //--页面主对象--      
    [EntityClass(LowerCaseKey = true)]
    [Serializable()]
    public class SelfMadeMeterialBillIndex_AllModifyLoadBillDto : SelfMadeMeterialBillIndex_LoadBillDto
    {
        public SelfMadeMeterialBillIndex_AllModifyLoadBillDto()
        {
        }
    }
}
