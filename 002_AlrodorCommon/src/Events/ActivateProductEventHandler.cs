/*
 * Declares the delegate for handlers that receive a sender and ActivationEventArgs.
 */
namespace Alrodor.Common.Events
{
	public delegate void ActivateProductEventHandler(object sender, ActivationEventArgs e);
}
