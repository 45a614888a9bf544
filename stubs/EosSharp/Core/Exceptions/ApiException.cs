// Stand-in for EosSharp's ApiException (the package is not served here): a non-2xx reply whose body is no node error.
using System;

namespace EosSharp.Core.Exceptions
{
    public class ApiException : Exception
    {
        public int StatusCode { get; set; }
        public string Content { get; set; }
    }
}
