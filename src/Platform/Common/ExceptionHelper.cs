using System;
using System.Runtime.CompilerServices;

namespace IS.DaldeNia.Platform.Common
{
    public static class ExceptionHelper
    {
        /// <summary>
        /// The message of the exception followed by the messages of its inner exceptions.
        /// </summary>
        public static string GetFullMessage(Exception e)
        {
            var message = e.Message;
            for (var inner = e.InnerException; inner != null; inner = inner.InnerException)
                message += Environment.NewLine + inner.Message;
            return message;
        }

        /// <summary>
        /// Name of the method that calls this one.
        /// </summary>
        public static string GetCurrentMethodName([CallerMemberName] string methodName = null)
        {
            return methodName;
        }
    }
}
