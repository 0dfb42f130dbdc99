namespace Alrodor.Common
{
    /// <summary>
    /// Enumeration of possible nodes within the document tree
    /// </summary>
    public enum DocumentTreeTypes
    {
        /// <summary>
        /// Document is 0, so an unset node type reads as a document.
        /// </summary>
        Document,
        Folder,
        Action
    }
}
