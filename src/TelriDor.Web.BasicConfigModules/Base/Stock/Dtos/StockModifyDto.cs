/*
 * Carries the fields of a stock record being modified, plus its custom attribute values; on
 * creation it is stamped with the local time and UserInfoSetting.UserTypeID.
 */
using TelriDor.Web.BasicConfigModules.Application.Dto.Common;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.Stock.Dtos
{
    public class StockModifyDto
    {
        public System.DateTime ModifyTime { get; set; } = System.DateTime.Now;
        public string UserId { get; set; } = TelriDor.Web.Config.UserInfoSetting.UserTypeID;

        //基础信息
        public int Id { get; set; }
        public string TypeId { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }
        public string Add { get; set; }
        public string PyCode { get; set; }
        public int Sid { get; set; }
        /// <summary>
        /// The internal setter means only code in this assembly can assign LinkMan.
        /// </summary>
        public string LinkMan { get; internal set; }
        public string Tel { get; set; }

        //自定义属性
        public CustomValueDto CustomData { get; set; }
    }
}
