using System;
using System.Text;

namespace JalriTix.Cad.Rme.Utils
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The exception's message followed by the messages of its inner exceptions, one a line.
        /// </summary>
        public static string GetExceptionMessageComplex(this Exception e)
        {
            var sb = new StringBuilder(e.Message);
            for (Exception inner = e.InnerException; inner != null; inner = inner.InnerException)
                sb.AppendLine().Append(inner.Message);
            return sb.ToString();
        }
    }
}
