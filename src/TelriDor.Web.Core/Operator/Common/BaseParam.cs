/*
 * Defines the abstract base for request parameter objects, which check themselves against the
 * calling controller and the name of the invoked method.
 */
using TelriDor.Web.Core.GalbeniaImplementaction;

namespace TelriDor.Web.Core.Operator.Common

{
    public abstract class BaseParam : IValidateParam
    {
        /// <summary>
        /// 验证抽象方法
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="methodName">调用的方法名称</param>
        public abstract void Validate(PageController controller,string methodName);
    }
}
