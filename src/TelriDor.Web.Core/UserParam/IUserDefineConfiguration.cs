/*
 * Declares one void method through which implementers receive a UserParamFieldDto to bind.
 */
using AutoMapper;
using CSRedis;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;

namespace TelriDor.Web.Core.UserParam
{
    public interface IUserDefineConfiguration
    {
        void DataBind(UserParamFieldDto userParam);
    }
}
