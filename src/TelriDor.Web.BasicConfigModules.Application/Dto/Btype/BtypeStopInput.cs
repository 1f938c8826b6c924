/*
 * Btype stop request that, unlike the start and single delete inputs, derives from BillEntityDto.
 * StopTime and UserId default to the current local time and UserInfoSetting.UserTypeID at
 * construction.
 */
using System.ComponentModel.DataAnnotations;
using System;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks.Dtos;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Btype
{
    public class BtypeStopInput : BillEntityDto
    {
        [Required(ErrorMessage = "TypeID不能为空！")]
        public string TypeId { get; set; }

        public DateTime StopTime { get; set; } = DateTime.Now;

        public string UserId { get; set; } = UserInfoSetting.UserTypeID;
    }
}
