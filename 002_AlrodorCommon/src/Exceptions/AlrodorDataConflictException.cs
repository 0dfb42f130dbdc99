using System;

namespace Alrodor.Common.Exceptions
{
	/// <summary>
	/// Exception thrown when attempt to update row which has changed
	/// or was previously deleted
	/// </summary>
	public class AlrodorDataConflictException : Exception
	{
		private DataConflictType conflictType;
        private int entryId;
        private object dataRow;

		/// <summary>
        /// Constructs empty AlrodorDataConflictException class
        /// </summary>
        public AlrodorDataConflictException() { }
        
        /// <summary>
        /// Constructs AlrodorDataConflictException class
        /// </summary>
		/// <param name="message">Error message</param>
        public AlrodorDataConflictException(string message) : base(message) 
        {
            ParseMessage();
        }

        /// <summary>
        /// Constructs AlrodorDataConflictException class
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="innerException">Inner exception</param>
        public AlrodorDataConflictException(string message, Exception innerException)
            : base(message, innerException) 
        {
            ParseMessage();
        }

        /// <summary>
        /// Constructs AlrodorDataConflictException class
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="dataRow">DataRow</param>
        public AlrodorDataConflictException(string message, object dataRow)
            : base(message)
        {
            ParseMessage();
            this.dataRow = dataRow;
        }

        /// <summary>
        /// Constructs AlrodorDataConflictException class
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="dataRow">DataRow</param>
        /// <param name="innerException">Inner exception</param>
        public AlrodorDataConflictException(string message, object dataRow, Exception innerException)
            : base(message, innerException)
        {
            ParseMessage();
            this.dataRow = dataRow;
        }

        /// <summary>
        /// Exception message
        /// </summary>
        public override string Message { get { return base.Message; } }

        /// <summary>
        /// Get row data
        /// </summary>
        public object Row { get { return dataRow; } }

        /// <summary>
        /// Get conflict type
        /// </summary>
        public DataConflictType ConflictType { get { return conflictType; } }

        /// <summary>
        /// Get the Id of the record that caused the error
        /// </summary>
        public int EntryId { get { return entryId; } }

        /// <summary>
        /// Parse the error message
        /// </summary>
        private void ParseMessage()
        {
            try
            {
                if (Message.IndexOf("ErrorNumber=50100") >= 0)
                {
                    conflictType = DataConflictType.RowModified;
                }
                else if (Message.IndexOf("ErrorNumber=50101") >= 0)
                {
                    conflictType = DataConflictType.RowDeleted;
                }
                string strValue = string.Empty;
                // EntryID is sent only by OrderLog trigger
                int start = Message.IndexOf("EntryID=");
                if (start > 0)
                {
                    start += "EntryID=".Length;
                    strValue = Message.Substring(start, Message.Length - start);
                    entryId = Convert.ToInt32(strValue);
                }
            }
            catch { }
        }
	}
}
