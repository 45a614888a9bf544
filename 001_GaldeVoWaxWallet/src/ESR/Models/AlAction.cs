/*
 * Action variant whose data member is hidden by a flat string-to-string dictionary of arguments.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using EosSharp.Core.Api.v1;

namespace GaldeVo.WaxWallet.ESR.Models
{
    public class AlAction : EosSharp.Core.Api.v1.Action
    {
        public new System.Collections.Generic.Dictionary<string, string> data { get; set; }
    }
}
