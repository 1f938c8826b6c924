/*
 * Exception carrying every failed object with its errors; its message joins all error messages of
 * all objects, one per line, in object order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.FrameWorks.Runtime.Validation
{
    /// <summary>
    /// 参数校验未通过: 各对象的错误
    /// </summary>
    public class ValidationException : Exception
    {
        public ValidationException(IList<ValidationObject> objects)
            : base(string.Join(Environment.NewLine, objects.SelectMany(o => o.Errors).Select(e => e.ErrorMessage)))
        {
            Objects = objects;
        }

        public IList<ValidationObject> Objects { get; private set; }
    }
}
