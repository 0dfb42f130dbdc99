namespace Alrodor.Common
{
    /// <summary>
    /// The undo buffer an IUndoRedo implementer exposes.
    /// </summary>
    public class UndoStack : System.Collections.Stack
    {
    }
}
