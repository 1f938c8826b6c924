/*
 * Exception for failed context operations that can also carry the SQL text and its parameters,
 * with constructors for each combination of message, SQL and parameters.
 */
using System;
using System.Reflection;

namespace JalviTec.ORM
{
    /// <summary>
    ///     SQLGenDal的Context异常
    /// </summary>
    public class ORMContextException : ORMException
    {
        /// <summary>
        /// These public fields hide the base Exception members of the same names, so they are seen
        /// only through an ORMContextException-typed reference; code holding it as Exception reads
        /// the base values instead.
        /// </summary>
        public Exception InnerException;

        public string StackTrace;

        public MethodBase TargetSite;

        public string Source;

        public string Sql { get; set; }

        public object Parametres { get; set; }

        public ORMContextException(string message) : base(message)
        {
        }

        public ORMContextException(IORMContext context, string message, string sql)
            : base(message)
        {
            Sql = sql;
        }

        public ORMContextException(IORMContext context, string message, string sql, object pars)
            : base(message)
        {
            Sql = sql;
            Parametres = pars;
        }

        public ORMContextException(IORMContext context, Exception ex, string sql, object pars)
            : base(ex.Message)
        {
            Sql = sql;
            Parametres = pars;
            // Copies the wrapped exception's own inner exception, not the wrapped exception
            // itself, along with its stack trace, target method and source.
            InnerException = ex.InnerException;
            StackTrace = ex.StackTrace;
            TargetSite = ex.TargetSite;
            Source = ex.Source;
        }

        public ORMContextException(IORMContext context, string message, object pars)
            : base(message)
        {
            Parametres = pars;
        }
    }
}
