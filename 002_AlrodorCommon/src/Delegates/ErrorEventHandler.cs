using System;

namespace Alrodor.Common.Delegates
{
    /// <summary>A method that handles an exception.  This will pass both the sender and element to it's event handlers.</summary>
    public delegate void ErrorEventHandler(object sender, Exception item);
}
