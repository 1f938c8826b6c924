/*
 * Serializable model describing a user-defined field: its use type, module key, config module name
 * and a metadata hash that starts empty.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.Core.UserDefine
{
    [Serializable]
    public class UserDefineProperty : IEntity, IModel, IUserDefineProperty
    {
        public TelriDor.Web.Models.UserDefine.UserDefineUseType UseType { get; set; }
        public string ModuleKey { get; set; }
        public string ConfigModuleName { get; set; }
        public IHashObject MateData { get; set; } = new HashObject();
    }
}
