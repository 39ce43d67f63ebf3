/*
 * Keeps a linear history of undo commands in a linked list: mCurrent marks the last undoable entry
 * and everything after it is redoable. Commands are recorded through Begin/End pairs, normally via
 * CommandFrame, and commands opened inside others get deeper nest levels. Undo and Redo remove and
 * execute entries, and commands recorded during that execution are spliced in beside mCurrent.
 * Only the constructing thread records, and Changed fires after a top-level recording and after
 * each completed undo, redo or clear.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.ComponentModel;

namespace Common.Framework.CommandStack
{
    public sealed class CommandStack
    {
        public delegate void ChangedEventHandler(CommandStack commandStack);

        #region Events

        public event ChangedEventHandler Changed;

        #endregion

        #region public properties

        /// <summary>
        /// True when called from a thread other than the one that constructed the stack; End
        /// ignores recordings made from such threads.
        /// </summary>
        public bool InvokeRequired
        {
            get { return System.Threading.Thread.CurrentThread != mThread; }
        }

        public bool IsModified
        {
            get { return mIsModified; }
            private set { mIsModified = value; }
        }

        public bool CanUndo
        {
            get { return UndoCommand() != null; }
        }

        public bool CanRedo
        {
            get { return RedoCommand() != null; }
        }

        /// <summary>
        /// A counter rather than a flag: each false must be matched by a true, and while any
        /// disable is outstanding CreateFrame returns null.
        /// </summary>
        public bool Enabled
        {
            get { return mDisableCount == 0; }
            set
            {
                if (value)
                    mDisableCount--;
                else
                    mDisableCount++;
            }
        }

        #endregion

        #region member variables

        LinkedList<IUndoCommand> mCommandList = new LinkedList<IUndoCommand>();
        Stack<IUndoCommand> mNestStack = new Stack<IUndoCommand>();
        Thread mThread;
        /// <summary>
        /// Node of the most recent undoable command; null means nothing can be undone and the whole
        /// list is redoable.
        /// </summary>
        LinkedListNode<IUndoCommand> mCurrent;
        int mNestLevel = 0;
        bool mInsideUndo = false, mInsideRedo = false;
        int mDisableCount = 0;
        bool mIsModified;

        #endregion

        public CommandStack()
        {
            mThread = Thread.CurrentThread;
        }

        public void ResetModified()
        {
            IsModified = false;
        }

        public IUndoCommand UndoCommand()
        {
            if (mCurrent != null)
                return mCurrent.Value;
            return null;
        }

        /// <summary>
        /// Walks back from mCurrent to the nearest command at or above the given nest level; if the
        /// list start is reached first, the earliest command read is returned.
        /// </summary>
        public IUndoCommand UndoCommand(int NestLevel)
        {
            if (mCurrent == null)
                return null;

            LinkedListNode<IUndoCommand> node = mCurrent;
            IUndoCommand command = node.Value;
            while (command.NestLevel > NestLevel)
            {
                node = node.Previous;
                if (node == null)
                    break;
                command = node.Value;
            }
            return command;
        }

        public IUndoCommand RedoCommand()
        {
            if (mCurrent != null && mCurrent.Next != null)
            {
                return mCurrent.Next.Value;
            }
            if (mCurrent == null && mCommandList.First != null)
                return mCommandList.First.Value;
            return null;
        }

        /// <summary>
        /// Example: with redoable entries a1 (level 1), a2 (level 1), A (level 0), asking for level
        /// 0 skips the children and returns A.
        /// </summary>
        public IUndoCommand RedoCommand(int nestLevel)
        {
            LinkedListNode<IUndoCommand> node = mCurrent == null ? mCommandList.First : mCurrent.Next;
            if (node == null)
                return null;

            IUndoCommand command = node.Value;
            while (command != null && command.NestLevel > nestLevel)
            {
                node = node.Next;
                if (node == null)
                    break;
                command = node.Value;
            }

            return command;
        }

        public CommandFrame CreateFrame(IUndoCommand Command)
        {
            if (mDisableCount > 0)
                return null;
            return new CommandFrame(this, Command);
        }

        public CommandFrame CreateFrame(bool bEnableStack, object obj, string PropertyName, object value, string description)
        {
            if (mDisableCount > 0 || !bEnableStack)
                return null;
            return CreateFrame(new CommandPropertyChanged(obj, PropertyName, value, description));
        }

        internal void Add(IUndoCommand command)
        {
            Begin(command);
            End(command);
        }

        internal void Begin(IUndoCommand command)
        {
            // Nest level equals the number of open Begin calls; only top-level commands keep a
            // description.
            command.NestLevel = mNestLevel;
            if (mNestLevel > 0)
                command.Description = null;
            command.Parent = mNestStack.Count == 0 ? null : mNestStack.Peek();
            mNestStack.Push(command);
            ++mNestLevel;
        }

        /// <summary>
        /// Command is null when a frame replaces its command: the nesting is still unwound but
        /// nothing is recorded.
        /// </summary>
        internal void End(IUndoCommand Command)
        {
            mNestStack.Pop();
            --mNestLevel;
            if (Thread.CurrentThread != mThread)
                return;
            if (Command == null)
                return;
            // During a redo, newly recorded commands go after mCurrent and become undoable; during
            // an undo they go after mCurrent without moving it, so the latest one becomes the next
            // redo.
            if (mInsideRedo)
            {
                if (mCurrent == null)
                    mCurrent = mCommandList.AddFirst(Command);
                else
                    mCurrent = mCommandList.AddAfter(mCurrent, Command);
                return;
            }
            if (mInsideUndo)
            {
                if (mCurrent == null)
                    mCommandList.AddFirst(Command);
                else
                    mCommandList.AddAfter(mCurrent, Command);
                return;
            }
            // A fresh command discards and disposes the redo tail: with list A, B, C and mCurrent
            // at A, recording D leaves A, D with mCurrent at D.
            disposeList(mCurrent);
            mCurrent = mCommandList.AddLast(Command);
            // Children end before their parent, so Changed fires once per top-level command, after
            // its children are already in the list.
            if (mNestLevel == 0)
                OnChanged();
        }

        public void Redo()
        {
            Redo(RedoCommand());
        }

        public void Redo(int nestLevel)
        {
            // Redoes up to and including the next command of that nest level, so a group is
            // redone together with its children.
            Redo(RedoCommand(nestLevel));
        }

        public void Redo(IUndoCommand lastToRedo)
        {
            if (lastToRedo == null)
                return;

            if (!CanRedo)
                return;

            bool found = false;
            mInsideRedo = true;
            while (!found)
            {
                // Redo never moves mCurrent itself; it advances only when the executed command
                // records a new one while mInsideRedo is set.
                LinkedListNode<IUndoCommand> node = mCurrent != null ? mCurrent.Next : mCommandList.First;
                IUndoCommand command = node.Value;

                mCommandList.Remove(node);

                found = command == lastToRedo;
                int nestLevel = mNestLevel;
                // Commands recorded while this one executes take its nest level, so the group
                // structure survives the round trip.
                mNestLevel = command.NestLevel;
                command.Execute(found);
                mNestLevel = nestLevel;
                IDisposable disposable = command as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
            mInsideRedo = false;
            OnChanged();
        }

        public void Undo()
        {
            Undo(UndoCommand());
        }

        /// <summary>
        /// Example: list X (0), a1 (1), a2 (1), A (0) with mCurrent at A and level 0 walks back to
        /// a1, so A, a2 and a1 are undone together and X stays.
        /// </summary>
        public void Undo(int nestLevel)
        {
            LinkedListNode<IUndoCommand> node = mCurrent;
            if (node == null)
                return;
            IUndoCommand command = node.Value;
            while (command != null)
            {
                node = node.Previous;
                if (node == null || node.Value.NestLevel <= nestLevel)
                    break;
                command = node.Value;
            }
            Undo(command);
        }

        public void Undo(IUndoCommand lastToUndo)
        {
            if (lastToUndo == null)
                return;

            if (!CanUndo)
                return;

            bool found = false;
            mInsideUndo = true;
            while (!found)
            {
                LinkedListNode<IUndoCommand> node = mCurrent;
                IUndoCommand command = node.Value;
                // mCurrent moves back before execution so commands recorded during it are inserted
                // after the new current node.
                mCurrent = node.Previous;

                mCommandList.Remove(node);

                found = command == lastToUndo;
                int nestLevel = mNestLevel;
                mNestLevel = node.Value.NestLevel;
                command.Execute(found);
                mNestLevel = nestLevel;
                IDisposable disposable = command as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
            mInsideUndo = false;
            OnChanged();
        }

        public void Clear()
        {
            disposeList(null);
            OnChanged();
        }

        /// <summary>
        /// Removes and disposes nodes from the tail back to, but not including, LastNode; null
        /// empties the list. mCurrent is pulled back whenever its node is removed.
        /// </summary>
        private void disposeList(LinkedListNode<IUndoCommand> LastNode)
        {
            LinkedListNode<IUndoCommand> node = mCommandList.Last;
            while (node != LastNode)
            {
                if (node == mCurrent)
                    mCurrent = node.Previous;
                if (node.Value is IDisposable)
                    (node.Value as IDisposable).Dispose();
                mCommandList.Remove(node);
                node = mCommandList.Last;
            }
        }

        /// <summary>
        /// Any change, including an undo back to the starting state, marks the stack modified until
        /// ResetModified.
        /// </summary>
        private void OnChanged()
        {
            IsModified = true;
            if (Changed != null)
                Changed(this);
        }
    }
}
