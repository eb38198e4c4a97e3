// Stand-in for Sage's AOF framework, written from this project's calls.
using System;
using System.Data;

namespace Sage.Data.AOF
{
    /// <summary>
    /// A message about a column of a row.
    /// </summary>
    public class RowColumnException : Exception
    {
        /// <summary>The kinds of message.</summary>
        public enum MessageType
        {
            /// <summary>Information.</summary>
            Info
        }

        private readonly string badColumnName;

        /// <summary>
        /// A message about the column of the row.
        /// </summary>
        public RowColumnException(DataRow row, string columnName, string message, DataRowAction action, MessageType type)
            : base(message)
        {
            this.badColumnName = columnName;
        }

        /// <summary>The column the message is about.</summary>
        public string BadColumnName
        {
            get { return this.badColumnName; }
        }
    }
}
