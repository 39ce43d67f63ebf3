namespace Common.Framework.CommandStack
{
    /// <summary>
    /// Groups the commands recorded inside its frame into one undo step. Executing it registers
    /// the group again for the opposite direction, with the redo text where one was given.
    /// </summary>
    public class UndoCommand : UndoCommandBase
    {
        string mRedoDescription;

        public UndoCommand(string description)
            : this(description, description)
        {
        }

        public UndoCommand(string undoDescription, string redoDescription)
            : base(undoDescription)
        {
            mRedoDescription = redoDescription;
        }

        public override void Execute(bool bLastExecute)
        {
            using (FrameworkManager.CommandStack.CreateFrame(CreateInverse(mRedoDescription, Description)))
            {
            }
            base.Execute(bLastExecute);
        }

        protected virtual UndoCommand CreateInverse(string undoDescription, string redoDescription)
        {
            return new UndoCommand(undoDescription, redoDescription);
        }
    }
}
