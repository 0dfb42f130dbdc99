namespace Alrodor.Common.Events
{
	///<summary> 
	///Method that handles the HandleLogonProgress event.  This will pass both the sender and eventArgs to it's methods.
	///</summary>
	public delegate void LogonProgressEventHandler(object sender, LogonProgressEventArgs e);

	/// <summary>
	/// Values are implicit, so Message is 0 and the default; adding a member in the middle shifts
	/// later values.
	/// </summary>
	public enum LogonMessageType {Message, Error, Warning, Information, Fault};
}
