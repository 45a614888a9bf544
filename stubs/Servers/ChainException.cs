// Replacement for the WAX chain node's error answers (the node is not reachable here): a failed rule becomes the
// node's error form {code, message, error: {code, name, what, details: [{message, file, line_number, method}]}};
// file and line name the place in this program where the rule failed.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public class ChainException : Exception
    {
        public int Code { get; }
        public string ErrorName { get; }
        public string What { get; }
        public string File { get; }
        public int LineNumber { get; }
        public string Method { get; }

        public ChainException(int code, string name, string what, string message,
            [CallerFilePath] string file = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string method = "")
            : base(message)
        {
            Code = code;
            ErrorName = name;
            What = what;
            File = Path.GetFileName(file);
            LineNumber = lineNumber;
            Method = method;
        }

        /// <summary>A contract's check(condition, message) that failed.</summary>
        public static ChainException Assert(string message,
            [CallerFilePath] string file = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string method = "")
        {
            return new ChainException(3050003, "eosio_assert_message_exception", "eosio_assert_message assertion failure",
                "assertion failure with message: " + message, file, lineNumber, method);
        }

        public JObject ToJson()
        {
            return new JObject
            {
                ["code"] = 500,
                ["message"] = "Internal Service Error",
                ["error"] = new JObject
                {
                    ["code"] = Code,
                    ["name"] = ErrorName,
                    ["what"] = What,
                    ["details"] = new JArray
                    {
                        new JObject { ["message"] = Message, ["file"] = File, ["line_number"] = LineNumber, ["method"] = Method }
                    }
                }
            };
        }
    }
}
