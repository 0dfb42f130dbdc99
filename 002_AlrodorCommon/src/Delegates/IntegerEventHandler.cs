namespace Alrodor.Common.Delegates
{
    /// <summary>Method that handles the event.  This will pass both the sender and element to it's event handlers.</summary>
    public delegate void IntegerEventHandler(object sender, int item);
}
