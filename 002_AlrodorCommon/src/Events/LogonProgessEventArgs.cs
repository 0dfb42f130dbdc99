using System;

namespace Alrodor.Common.Events
{
	/// <summary>
	/// Provides information necessary to report progress to a progress display
	/// </summary>
	public class LogonProgressEventArgs : System.EventArgs
	{
		/// <summary>
		/// The progress for completion and a message display.
		/// </summary>
		string message;
		LogonMessageType messageType;

		public LogonProgressEventArgs(string message)
		{
			messageType = LogonMessageType.Message;
			this.message = message;
		}

		public LogonProgressEventArgs(LogonMessageType messageType, string message)
		{
			this.messageType = messageType;
			this.message = message;
		}

		public string Message
		{
			get{return message;}
		}

		public LogonMessageType MessageType
		{
			get{ return messageType;}
		}
	}

	/// <summary>
	/// A single subscription to notify an progress event listener.
	/// </summary>
	public class LogonProgressEventHelper
	{
		/// <summary>
		/// The subscriber (e.g., progress display)
		/// </summary>
		public static event LogonProgressEventHandler LogonProgress;

		/// <summary>
		/// Posts a progress update on message.
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Progress information</param>
		public static bool OnLogonProgress(object sender, LogonProgressEventArgs e) 
		{
			if (LogonProgress != null)
			{
				LogonProgress(sender, e);
				return true;
			}

			return false;
		}
	}
}
