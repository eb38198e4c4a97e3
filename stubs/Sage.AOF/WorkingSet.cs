// Stand-in for Sage's AOF framework, written from this project's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using Sage.Messaging;

namespace Sage.AOF
{
    /// <summary>
    /// The scope of a message board.
    /// </summary>
    public enum WorkingSetScope
    {
        /// <summary>The board that every working set of the process shares.</summary>
        Global
    }

    /// <summary>
    /// Named values that agents read and write.
    /// </summary>
    public class WorkingSet
    {
        private static readonly IMessageBoard globalBoard = new MessageBoard();

        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>
        /// Tells whether a value of that name is held.
        /// </summary>
        public bool Contains(string name)
        {
            return this.values.ContainsKey(name);
        }

        /// <summary>
        /// The value of that name, or null when there is none.
        /// </summary>
        public object GetValue(string name)
        {
            object value;
            this.values.TryGetValue(name, out value);
            return value;
        }

        /// <summary>
        /// Adds the value, or replaces the one of that name.
        /// </summary>
        public void SetValue(string name, object value)
        {
            this.values[name] = value;
        }

        /// <summary>
        /// Adds the value; a name already held is refused.
        /// </summary>
        public void AddValue(string name, object value)
        {
            if (this.values.ContainsKey(name))
            {
                throw new ArgumentException(string.Format("The working set already holds the value {0}.", name), "name");
            }
            this.values.Add(name, value);
        }

        /// <summary>
        /// Removes the value of that name.
        /// </summary>
        public void RemoveValue(string name)
        {
            this.values.Remove(name);
        }

        /// <summary>
        /// Sets each value of the table under its key.
        /// </summary>
        public void ImportValues(Hashtable values)
        {
            foreach (DictionaryEntry entry in values)
            {
                this.SetValue(entry.Key.ToString(), entry.Value);
            }
        }

        /// <summary>
        /// The message board of that scope.
        /// </summary>
        public IMessageBoard MessageBoard(WorkingSetScope scope)
        {
            return globalBoard;
        }
    }
}
