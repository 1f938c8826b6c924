/*
 * Collects four static configuration tables into one response. Limit, digit, user and system
 * settings are each copied into their own HashObject under the keys limitsetting, digitsetting,
 * usersetting and syssetting. The whole object is round-tripped through JSON into a dictionary for
 * the success response. Any exception, including a failed enum parse, is logged and returned as an
 * error response with its message.
 */
using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using TelriDor.Web.Api.Dto;
using TelriDor.Web.Api.OtherParameterTask;
using TelriDor.Web.BasicConfigModules.Application.Services.Ac_Items;
using TelriDor.Web.Config;
using Newtonsoft.Json;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using JalviTec.ORM;

namespace TelriDor.Web.Api.Invoker.Basic
{
    public class ErpSettingInvoker : BasicInvoker
    {

        protected override ApiResponse Execute(ApiParameter apiParameter)
        {
            ApiResponse response = new ApiResponse(ApiCode.NULL);

            switch (apiParameter.ApiMethod.Method.ToLower())
            {
                case "geterpsetting":

                    response = this.GetErpSetting();

                    break;

                default:
                    break;

            }

            return response;
        }
        private ApiResponse GetErpSetting() {
            try {
                var obj = new HashObject();
                var limitSetting = new HashObject();
                foreach (var item in LimitSetting.Setting)
                {
                    // Enum.Parse is case-sensitive here: a key holding a member name comes back
                    // unchanged, a key holding a numeric value comes back as the matching member's
                    // name, and a key that is neither throws, so the caller gets the error
                    // response instead of partial settings.
                    var result = Enum.Parse(typeof(OperatorLimit), item.Key);
                    limitSetting[result.ToString()] = item.Value;
                }
                obj["limitsetting"] = limitSetting;
                var digitSetting = new HashObject();
                foreach (var item in DigitConfigSetting.Setting)
                {
                    digitSetting[item.Key] = item.Value;
                }
                obj["digitsetting"] = digitSetting;
                var userSetting = new HashObject();
                foreach (var item in UserConfigSetting.Setting)
                {
                    userSetting[item.Key] = item.Value;
                }
                obj["usersetting"] = userSetting;
                var syssetting = new HashObject();
                foreach (var item in SysDataSetting.Setting)
                {
                    syssetting[item.Key] = item.Value;
                }
                obj["syssetting"] = syssetting;
                

                // Serializing and deserializing yields a string-keyed dictionary whose four
                // entries hold the nested groups as Json.NET objects.
                var data = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(obj));

                return new ApiResponse(ApiCode.SUCCESS, "获取系统配置列表成功！", data);

            } catch (Exception ex) {
                Logger.Error(ex.Message);
                return new ApiResponse(ApiCode.GetBtypeInfoException, "获取系统配置列表失败，请确认后重试！失败原因：" + ex.Message);

            }

            
        }

    }
}
