/*
 * Serializable settings that pick the DRM to use and hold named string arguments per DRM. Unity's
 * serializer does not handle SortedList, so the arguments are stored as three parallel serialized
 * lists: DRMs, name lists and value lists. The first GetArguments call runs Init, which rebuilds
 * one SortedList per DRM from those lists. Init checks the counts and checks the names against
 * drm.GetArguments(). Any mismatch logs an error and leaves out that DRM, or every DRM, so
 * GetArguments returns null for it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace NorviMex.Sauron.RightsManagement
{
    [Serializable]
    public class DRMSettings
    {
        /// <summary>
        /// Wraps a List&lt;string&gt; so that a list of lists can be serialized, since Unity does
        /// not serialize nested lists directly; the indexer and Count forward to the inner list.
        /// </summary>
        [Serializable]
        internal class StringListWrapper
        {
            [SerializeField]
            protected List<string> _innerList = new List<string>();

            public string this[int key]
            {
                get => _innerList[key];
                set => _innerList[key] = value;
            }

            public int Count => _innerList.Count;
        }

        // DRM
        [SerializeField]
        private DRMEnum _drmToUse;
        public DRMEnum DRMToUse => _drmToUse;

        // Argument names and values
        private SortedList<DRMEnum, SortedList<string, string> > _arguments;

        // Arguments serialized
        #region Arguments
        [SerializeField]
        private List<DRMEnum>              _DRMListSerialized = new List<DRMEnum>();
        /// <summary>
        /// Entry i holds the argument names for one DRM and must pair with entry i of the value
        /// lists.
        /// </summary>
        [SerializeField]
        private List<StringListWrapper>    _argumentNameListsSerialized = new List<StringListWrapper>();
        [SerializeField]
        private List<StringListWrapper>    _argumentValueListsSerialized = new List<StringListWrapper>();
        #endregion

        /// <summary>
        /// Returns list of arguments for a DRM
        /// </summary>
        /// <param name="drm">DRM corresponding to arguments</param>
        public SortedList<string, string> GetArguments(DRMEnum drm)
        {
            // Init assigns _arguments before any check, so it runs only once per instance. If it
            // bails out early, _arguments stays empty and every later call returns null without
            // retrying.
            if (_arguments == null) Init();
            if (_arguments.TryGetValue(drm, out var list)) return list;
            return null;
        }

        /// <summary>
        /// Init arguments from serialized data
        /// </summary>
        private void Init()
        {
            _arguments = new SortedList<DRMEnum, SortedList<string, string>>();

            var DRMArray = Enum.GetValues(typeof(DRMEnum));

            // Requires one stored entry per DRMEnum value. With the five enum values and only four
            // stored entries, nothing is loaded.
            if (_DRMListSerialized.Count != DRMArray.Length)
            {
                Debug.LogError(string.Format("Stored DRM list do not have correct number of elements: number of DRMs = {0} and number of stored DRM = {1}, check your DRM settings to automatically refresh them", DRMArray.Length, _DRMListSerialized.Count));
                return;
            }

            if (_argumentNameListsSerialized.Count == _DRMListSerialized.Count && _argumentValueListsSerialized.Count == _DRMListSerialized.Count)
            {
                foreach (var drm in _DRMListSerialized)
                {
                    // The name and value lists are indexed by the enum's integer value, not by
                    // drm's position in _DRMListSerialized. Lookups are correct only when each DRM
                    // sits at the index equal to its value; for example, OfflineDRM (value 4)
                    // reads entry 4.
                    int index = (int)drm;
                    StringListWrapper names = _argumentNameListsSerialized[index];
                    StringListWrapper values = _argumentValueListsSerialized[index];
                    int count = names.Count;

                    // A count mismatch skips only this DRM; the loop goes on with the others.
                    if (count != values.Count)
                    {
                        Debug.LogError(string.Format("Name list and value list of arguments for {0} do not have same numbers: names = {1} and values = {2}, check your DRM settings to automatically refresh them", drm, names.Count, values.Count));
                        continue;
                    }

                    bool similar = true;
                    var DRMDefinedArgs = drm.GetArguments();
                    // When drm.GetArguments() returns null, any stored names are accepted.
                    // Otherwise the counts must be equal and every name must match at the same
                    // position.
                    if (DRMDefinedArgs != null && count == DRMDefinedArgs.Count)
                    {
                        for (int i = 0; i < count; i++) if (names[i] != DRMDefinedArgs[i].Key) { similar = false; break; }
                    }
                    else if (DRMDefinedArgs != null) similar = false;

                    if (!similar)
                    {
                        Debug.LogError(string.Format("Name list of arguments for {0} do not correspond to its list, check your DRM settings to automatically refresh them", drm));
                        continue;
                    }


                    // SortedList.Add throws ArgumentException on a repeated name, and
                    // _arguments.Add throws on a DRM listed twice. The exception leaves
                    // GetArguments, and only the DRMs added before it remain.
                    SortedList<string, string> args = new SortedList<string, string>();
                    for (int i = 0; i < count; i++)
                    {
                        args.Add(names[i], values[i]);
                    }

                    _arguments.Add(drm, args);
                }
            }
            else
            {
                // Both list counts are checked and reported separately, and no DRM gets arguments
                // in this branch.
                if (_argumentNameListsSerialized.Count != _DRMListSerialized.Count)
                    Debug.LogError(string.Format("Argument name lists do not have correct number of lists: number of DRMs = {0} and number of argument name lists = {1}, check your DRM settings to automatically refresh them", _DRMListSerialized.Count, _argumentNameListsSerialized.Count));
                if (_argumentValueListsSerialized.Count != _DRMListSerialized.Count)
                    Debug.LogError(string.Format("Argument value lists do not have correct number of lists: number of DRMs = {0} and number of argument value lists = {1}, check your DRM settings to automatically refresh them", _DRMListSerialized.Count, _argumentValueListsSerialized.Count));
            }
        }
    }
}
