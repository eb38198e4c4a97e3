/*
 * Applies queued changes to the working set when activated: queued additions are added first, then
 * queued values are set, then queued keys are removed. Changes are queued through the three public
 * methods before activation. They are applied again on every activation.
 */
using System;
using System.Collections;

using Sage.AOF;
using System.Collections.Specialized;

namespace Sage.Business.Shared
{
    public class WorkingSetManipulatorAgent : Agent
    {
        Hashtable _valuesToAdd = new Hashtable();
        Hashtable _valuesToSet = new Hashtable();
        StringCollection _valuesToRemove = new StringCollection();

        #region Constructor
        public WorkingSetManipulatorAgent()
        {
        }
        #endregion Constructor

        #region Event Handlers
        protected override void OnActivate()
        {
            foreach (String key in _valuesToAdd.Keys)
            {
                this.workingSet.AddValue(key, this._valuesToAdd[key]);
            }

            foreach (String key in _valuesToSet.Keys)
            {
                this.workingSet.SetValue(key, this._valuesToSet[key]);
            }


            // Removal runs last, so a key queued both for adding and for removal ends up absent.
            // Keys that are not present are skipped.
            foreach (String key in _valuesToRemove)
            {
                if (this.workingSet.Contains(key))
                {
                    this.workingSet.RemoveValue(key);
                }
            }
        }
        #endregion Event Handlers

        #region Public Properties
        public void AddWorkingSetValueOnActivate(string key, object value)
        {
            // Queuing the same key twice keeps only the last value.
            _valuesToAdd[key] = value;
        }

        public void SetWorkingSetValueOnActivate(string key, object value)
        {
            _valuesToSet[key] = value;
        }

        public void RemoveWorkingSetValueOnActivate(string key)
        {
            _valuesToRemove.Add(key);
        }
        #endregion Public Properties
    }
}
