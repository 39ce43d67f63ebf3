/*
 * Wraps the SandDock dockable window so that Escape can be ignored. When ProcessEscapeKey is
 * false, ProcessCmdKey returns false for Escape without calling the base class, so the base Escape
 * handling never runs; all other keys go to the base class.
 */
using System.ComponentModel.Design;
using TD.SandDock;

namespace Common.Controls
{
	public class DockableWindow : TD.SandDock.DockableWindow
	{
		public DockableWindow()
			: base()
		{
		}
		public DockableWindow(SandDockManager manager, System.Windows.Forms.Control control, string text)
			: base(manager, control, text)
		{
		}
		private bool mProcessEscapeKey = true;
		/// <summary>
		/// Set true to close window when escape key pressed, otherwise false.
		/// </summary>
		public bool ProcessEscapeKey
		{
			get { return mProcessEscapeKey; }
			set { mProcessEscapeKey = value; }
		}
		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
		{
			if (keyData == System.Windows.Forms.Keys.Escape && mProcessEscapeKey == false)
			{
				return false;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}
	}
}
