/*
 * Wraps several item changes in one undo step that selects each of the items again after the last
 * command of an undo or redo. CreateFrame opens the step on a command stack, and each execution
 * registers a new instance over the same items for the opposite direction.
 */
using Common.Framework.Document;

namespace Common.Framework.CommandStack
{
    /// <summary>
    /// An undo group over changes of several items, which selects those items again when it is
    /// undone or redone
    /// </summary>
    public class CommandSelectedDocumentItems : UndoCommand
    {
        IDocumentItem[] mItems;

        CommandSelectedDocumentItems(IDocumentItem[] items, string undoDescription, string redoDescription)
            : base(undoDescription, redoDescription)
        {
            mItems = items;
        }

        public static CommandFrame CreateFrame(CommandStack commandStack, IDocumentItem[] items, string description)
        {
            // The same text serves for both undo and redo.
            return commandStack.CreateFrame(new CommandSelectedDocumentItems(items, description, description));
        }

        public override void Execute(bool bLastExecute)
        {
            base.Execute(bLastExecute);
            foreach (IDocumentItem item in mItems)
                Select(bLastExecute, item);
        }

        protected override UndoCommand CreateInverse(string undoDescription, string redoDescription)
        {
            // Keeps the same items, so the opposite step selects them too.
            return new CommandSelectedDocumentItems(mItems, undoDescription, redoDescription);
        }
    }
}
