using System;

namespace Common.Framework.CommandStack
{
    /// <summary>
    /// Base of the commands on the undo stack. Executing a command only calls back; the
    /// property setter or list change it causes registers the inverse command by itself.
    /// </summary>
    public abstract class UndoCommandBase : IUndoCommand
    {
        Action<IUndoCommand> mCallbackMethod;

        protected UndoCommandBase(string description)
        {
            Description = description;
        }

        public string Description { get; set; }

        public int NestLevel { get; set; }

        public IUndoCommand Parent { get; set; }

        public Action<IUndoCommand> CallbackMethod
        {
            set { mCallbackMethod = value; }
        }

        public virtual void Execute(bool bLastExecute)
        {
            if (mCallbackMethod != null)
                mCallbackMethod(this);
        }

        /// <summary>
        /// Selects the changed item after the last command of an undo or redo step
        /// </summary>
        protected void Select(bool bLastExecute, object o)
        {
            Common.Framework.Document.IDocumentItem item = o as Common.Framework.Document.IDocumentItem;
            if (bLastExecute && item != null)
                item.Select();
        }
    }
}
