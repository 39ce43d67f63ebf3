using System;
using System.Linq;

namespace Common.Framework.CommandStack
{
	/// <summary>
	/// Any command that can be undone
	/// </summary>
	public interface IUndoCommand
	{
		/// <summary>
		/// This is for pretty printing - it has no internal meaning in the class
		/// It is used to display undo/redo lists.
		/// It is also used too print information to the MessageWindow when 
		/// Redo/Undone.
		/// </summary>
		string Description { get; set; }

		/// <summary>
		/// go forward 
		/// bLastExecute if false if we are not doing this onto a CommandStack (do/undo list)
		/// The commandstack will call this with bLastExecute == false when it is being
		/// constructed from 'undo' or 'redo' commands
		/// It is only set to true when the command is actually called from the application
		/// itself.
		/// </summary>
		void Execute( bool bLastExecute );

		/// <summary>
		/// Called when the command has been finished with a commandstack
		/// may be called more than once
		/// </summary>
		System.Action<IUndoCommand> CallbackMethod { set; }

		/// <summary>
		/// Sometimes you need to override this in your command set
		/// </summary>
		int NestLevel { get; set; }

		IUndoCommand Parent { get; set; }
	}
}
