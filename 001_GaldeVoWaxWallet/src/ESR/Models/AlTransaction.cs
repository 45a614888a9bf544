/*
 * A transaction that keeps its own list of AlAction entries alongside the base Transaction action
 * list. Setting actions stores the list and appends a converted copy of each entry to the base
 * list. Reading actions builds new copies from the stored list. Conversion goes through a JSON
 * round trip of each data dictionary. The constructor resolves a crash logger through the
 * dependency service, and the setter's error path reports to it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using GaldeVo.WaxWallet.Dependencies;
using EosSharp.Core.Api.v1;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace GaldeVo.WaxWallet.ESR.Models
{
    public class AlTransaction : Transaction
    {
        protected List<AlAction> _actions;

        public new List<AlAction> actions
        {
            get {
                try
                {
                    // Returns null when nothing was assigned, and otherwise returns a new list on
                    // every read, so edits to the result leave the stored entries unchanged.
                    if (_actions != null)
                    {
                        var _toActions = new List<AlAction>();

                        foreach (AlAction action in _actions)
                        {
                            var json = JsonConvert.SerializeObject(action.data);
                            _toActions.Add(new AlAction
                            {
                                account = action.account,
                                authorization = action.authorization,
                                name = action.name,
                                data = JsonConvert.DeserializeObject<Dictionary<string, string>>(json)
                            });
                        }
                        return _toActions;
                    }
                    return null;
                }
                catch (Exception e)
                {
                    
                    // On any conversion failure the crash logger is resolved again and null is
                    // returned; nothing is rethrown.
                    CrashLogger = DependencyService.Get<ICrashLogger>();
                    return null;
                }
                
            }
            set {
                try
                {
                    // Stored before the loop, so a null value is kept here and then fails in the
                    // foreach, which the catch reports.
                    _actions = value;
                    foreach (var action in value)
                    {
                        string json = JsonConvert.SerializeObject(action.data);

                        // Appends to the base list without clearing it, so each assignment adds to
                        // entries from earlier assignments.
                        base.actions.Add(new EosSharp.Core.Api.v1.Action()
                        {
                            account = action.account,
                            authorization = action.authorization,
                            name = action.name,
                            data = JsonConvert.DeserializeObject<Dictionary<string, string>>(json)
                        });
                        
                    }
                }
                catch (Exception e)
                {
                    CrashLogger.Report(e);
                }
                
            }
        }


        public ICrashLogger CrashLogger { get; set; }

        public AlTransaction()
        {
            // Resolved at construction so the actions setter can report failures, including during
            // JSON deserialization.
            CrashLogger = DependencyService.Get<ICrashLogger>();
        }

    }


}
