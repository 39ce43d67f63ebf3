/*
 * A tool window's content. Setting Manager puts the control into a dockable window of that docking
 * manager, with the control's Guid, caption and dock location.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using TD.SandDock;

namespace Common.Controls
{
	public class DockableUserControl : UserControl
	{
		private DockableWindow mDockableWindow;
		private Guid mGuid;
		private ContainerDockLocation mDockLocation = ContainerDockLocation.Right;

		[Browsable(false)]
		public Guid Guid
		{
			get { return mGuid; }
			set
			{
				mGuid = value;
				if (mDockableWindow != null)
					mDockableWindow.Guid = value;
			}
		}

		[Browsable(false)]
		public ContainerDockLocation DockLocation
		{
			get { return mDockLocation; }
			set
			{
				mDockLocation = value;
				if (mDockableWindow != null)
					mDockableWindow.DockLocation = value;
			}
		}

		/// <summary>
		/// The caption of the tool window
		/// </summary>
		[Browsable(false)]
		public string Caption
		{
			get { return Text; }
			set { Text = value; }
		}

		/// <summary>
		/// The caption follows the text, also when a culture switch applies the resources again
		/// </summary>
		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			if (mDockableWindow != null)
				mDockableWindow.Text = Text;
		}

		[Browsable(false)]
		public SandDockManager Manager
		{
			set
			{
				mDockableWindow = new DockableWindow(value, this, Text);
				mDockableWindow.Guid = mGuid;
				mDockableWindow.DockLocation = mDockLocation;
			}
		}

		[Browsable(false)]
		public DockableWindow DockableWindow
		{
			get { return mDockableWindow; }
		}

		/// <summary>
		/// A list laid out while the main window is hidden (a language change, the saved layout set at
		/// start) has Mono stack its item area over its header row; laid out again in sight, it is restacked
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (Visible)
				foreach (ListView list in Controls.OfType<ListView>())
				{
					list.BeginUpdate();
					list.EndUpdate();
				}
		}
	}
}
