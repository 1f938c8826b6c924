using System;
using Microsoft.AspNetCore.Http;

namespace Galbenia.Web.Exceptions
{
    public static class ThrowException
    {
        /// <summary>
        /// The "not found" error of a request: the response gets status 404 (while it has not
        /// started), and the exception carries it too.
        /// </summary>
        public static Exception CreateHttpContext404(HttpContext context, string message, Exception innerException)
        {
            if (context != null && !context.Response.HasStarted)
            {
                context.Response.StatusCode = StatusCodes.Status404NotFound;
            }
            return new BadHttpRequestException(message ?? "Not Found", StatusCodes.Status404NotFound, innerException);
        }
    }
}
