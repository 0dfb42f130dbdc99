/*
 * Contract for types that expose an undo stack plus Undo and Redo operations.
 */
namespace Alrodor.Common {
    public interface IUndoRedo {
        UndoStack UndoRedoBuffer { get; }
        void Undo();
        void Redo();
    }
}
