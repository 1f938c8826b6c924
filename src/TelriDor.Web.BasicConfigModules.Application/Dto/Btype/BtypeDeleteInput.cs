/*
 * Single-record Btype delete request mapped onto DeleteEntity. TypeId is required, and DeleteTime
 * and UserId take the current local time and UserInfoSetting.UserTypeID when the object is
 * constructed.
 */
using System;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.BasicConfigModules.Domain.Model.Common;
using TelriDor.Web.Config;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Btype
{
    [Galbenia.AutoMappers.CreateMapTo(typeof(DeleteEntity))]
    public class BtypeDeleteInput
    {
        public int Id { get; set; }

        [Required(ErrorMessage = "TypeID不能为空！")]
        public string TypeId { get; set; }

        public bool IsDeleteCategory { get; set; }

        public DateTime DeleteTime { get; set; } = DateTime.Now;

        public string UserId { get; set; } = UserInfoSetting.UserTypeID;
    }
}
