// Stand-in for EosSharp's ABI model (the package is not served here): a contract's ABI as /v1/chain/get_abi
// serves it.
using System.Collections.Generic;

namespace EosSharp.Core.Contracts
{
    public class Abi
    {
        public List<AbiType> types = new List<AbiType>();
        public List<AbiStruct> structs = new List<AbiStruct>();
        public List<AbiAction> actions = new List<AbiAction>();
    }

    public class AbiType
    {
        public string new_type_name;
        public string type;
    }

    public class AbiStruct
    {
        public string name;
        public string @base;
        public List<AbiField> fields = new List<AbiField>();
    }

    public class AbiField
    {
        public string name;
        public string type;
    }

    public class AbiAction
    {
        public string name;
        public string type;
    }
}
