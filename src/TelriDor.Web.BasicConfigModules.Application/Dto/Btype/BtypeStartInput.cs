/*
 * Btype start request whose UserId defaults from UserInfoSetting.UserTypeID at construction.
 */
using System;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Btype
{
    public class BtypeStartInput
    {
        /// <summary>
        /// Has no default, so an unset StartTime stays DateTime.MinValue, unlike StopTime in
        /// BtypeStopInput.
        /// </summary>
        public DateTime StartTime { get; set; }

        [Required(ErrorMessage = "TypeID不能为空！")]
        public string TypeId { get; set; }

        public string UserId { get; set; } = UserInfoSetting.UserTypeID;
    }
}
