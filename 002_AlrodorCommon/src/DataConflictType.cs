/*
 * Kinds of row conflict; None is zero and the default, the rest count 1 to 3.
 */
namespace Alrodor.Common
{
    public enum DataConflictType
    {
        None = 0,
        RowDeleted,
        RowModified,
        RowReadOnly
    }
}
