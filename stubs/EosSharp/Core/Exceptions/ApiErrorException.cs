// Stand-in for EosSharp's ApiErrorException (the package is not served here): the node's error body,
// {"code":500,"message":"...","error":{"code":3050003,"name":"...","what":"...","details":[{"message","file","line_number","method"}]}}.
using System;
using System.Collections.Generic;

namespace EosSharp.Core.Exceptions
{
    public class ApiErrorException : Exception
    {
        public ApiError error;
    }

    public class ApiError
    {
        public int code;
        public string name;
        public string what;
        public List<ApiErrorDetail> details;
    }

    public class ApiErrorDetail
    {
        public string message;
        public string file;
        public int line_number;
    }
}
