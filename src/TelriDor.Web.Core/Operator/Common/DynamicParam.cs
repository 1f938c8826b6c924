/*
 * Validates a parameter that names a method on a DynamicWebMethodOperatorPage and carries its
 * arguments as a HashObject. Validate looks up the method by Name, turns Param into that method's
 * declared parameter type with the JavaScript serializer, and then runs that object's own
 * Validate. The converted object is kept in InnerParam for later use.
 */
using System;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.GalbeniaImplementaction;

namespace TelriDor.Web.Core.Operator.Common
{
    public class DynamicParam : BaseParam
    {
        private const string InvokeError = "DynamicParam只支持DynamicWebMethodOperatorPage动态方法调用";

        public string Name { get; set; }

        /// <summary>
        /// 调用参数
        /// </summary>
        public HashObject Param { get; set; }

        internal BaseParam InnerParam { get; private set; }

        public override void Validate(PageController controller, string methodName)
        {
            // Any other controller type throws at once, before Name or Param are read.
            if (!(controller is DynamicWebMethodOperatorPage))
            {
                throw new Exception(InvokeError);
            }

            DynamicWebMethodOperatorPage dynMethodController = (DynamicWebMethodOperatorPage)controller;
            // A null ParamType means the named method takes no parameter, so nothing is converted
            // and InnerParam stays null.
            if (dynMethodController[this.Name].ParamType == null)
            {
                return;
            }
            JavaScriptSerializer hashObjectSerializer = JavaScriptSerializer.CreateInstance();
            // The declared type has to derive from BaseParam, or the cast throws.
            InnerParam = (BaseParam)hashObjectSerializer.ConvertToType(this.Param, dynMethodController[this.Name].ParamType);
            InnerParam.Validate(controller, methodName);
        }
    }
}
