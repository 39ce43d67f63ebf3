/*
 * Ties one undo command to a scope on a CommandStack. Creating the frame begins the command, so
 * commands recorded meanwhile nest under it, and disposing the frame ends and records it.
 * Replacing Command ends the previous command without recording it, disposes it, and begins the
 * new one.
 */
using System;

namespace Common.Framework.CommandStack
{
    public sealed class CommandFrame : IDisposable
    {
        IUndoCommand mCommand;
        CommandStack mCommandStack;

        public CommandFrame(CommandStack commandStack, IUndoCommand command)
        {
            mCommandStack = commandStack;
            Command = command;
        }

        public IUndoCommand Command
        {
            get { return mCommand; }
            set
            {
                if (mCommand != null)
                {
                    mCommandStack.End(null);
                    // release old command to be disposed
                    if (mCommand is IDisposable)
                        (mCommand as IDisposable).Dispose();
                }
                mCommand = value;
                if (mCommand != null)
                    mCommandStack.Begin(mCommand);
            }
        }

        public void Dispose()
        {
            if (mCommand != null)
                mCommandStack.End(mCommand);
        }
    }
}
