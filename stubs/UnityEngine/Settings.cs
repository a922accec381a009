// Stand-in support: the settings that the stand-ins read (environment variables, or values a test sets).
using System;
using System.Collections.Generic;

namespace StandIn
{
    public static class Settings
    {
        static readonly Dictionary<string, string> _set = new Dictionary<string, string>();

        public static string Get(string name, string fallback = null)
        {
            string value;
            if (_set.TryGetValue(name, out value))
                return string.IsNullOrEmpty(value) ? fallback : value;
            value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        /// <summary>A test's value; an empty one unsets the setting.</summary>
        public static void Set(string name, string value)
        {
            _set[name] = value;
        }
    }
}
