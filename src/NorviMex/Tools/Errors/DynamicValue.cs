/*
 * Holds an ordered list of key/value string pairs that a check or caller hands to ErrorTool.Log,
 * which replaces each key found in an error message with its value. Duplicate keys are kept as
 * separate entries.
 */
using System.Collections.Generic;

namespace NorviMex.Tools.Errors
{
    public class DynamicValue
    {
        public struct Double
        {
            public string key;
            public string value;
            public Double(string k = "", string v = "")
            {
                key = k;
                value = v;
            }
        }

        private List<Double> dynamics;

        public DynamicValue()
        {
            dynamics = new List<Double>();
        }
        public DynamicValue(string firstKey, string firstValue)
        {
            dynamics = new List<Double>();
            Push(firstKey, firstValue);
        }

        /// <summary>
        /// Add a key-value to the error instance.
        /// </summary>
        public void Push(string key, string value)
        {
            dynamics.Add(new Double(key, value));
        }

        public Double[] GetArray()
        {
            return dynamics.ToArray();
        }

        /// <summary>
        /// Log skips substitution when this is false, so an empty instance leaves the message keys
        /// unreplaced.
        /// </summary>
        public bool HasAnyValues()
        {
            return dynamics.Count > 0;
        }
    }
}
