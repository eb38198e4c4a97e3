// Stand-in for Sage's AOF framework, written from this project's calls.
using System;

namespace Sage.Diagnostics
{
    /// <summary>
    /// Refuses missing arguments.
    /// </summary>
    public static class ArgumentValidator
    {
        /// <summary>ArgumentException when the value is null or empty.</summary>
        public static void ValidateNonEmptyString(string value, string name, string source)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException(string.Format("{0}: {1} must not be empty.", source, name), name);
            }
        }

        /// <summary>ArgumentNullException when the value is null.</summary>
        public static void ValidateNonNullReference(object value, string name, string source)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name, string.Format("{0}: {1} must not be null.", source, name));
            }
        }
    }
}
