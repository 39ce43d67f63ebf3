using System;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;
using System.ComponentModel;

namespace Common.Framework.Localisation
{
	/// <summary>
	/// Implements support for changing language of an application at runtime
	/// </summary>
	public static class Culture
	{
        /// <summary>
        ///  Main line for language/culture changing
        /// </summary>
        /// <param name="Culture2Set">Culture you want to switch to</param>
        public static void ChangeCulture(string Culture2Set)
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(Culture2Set);
        }

		/// <summary>
		/// Changes culture of a specified control
		/// </summary>
		/// <param name="Culture2Set">Culture you want to switch to</param>
		/// <param name="control">Control you want to localize</param>
		public static void ChangeCulture(string Culture2Set, Control control)
		{
			// Set the current ui culture to the new culture
			ChangeCulture(Culture2Set);

			// apply it to the control
			ApplyCulture(control);
		}

		/// <summary>
		/// Apply culture directly to control or control collection (form etc...) without changing of current UI culture
		/// </summary>
		/// <param name="control">Control you want to localize</param>
		public static void ApplyCulture(Control control)
		{
			// change of controls
			ChangeControls(null, control);
		}
        /// <summary>
        /// Apply culture directly to control or control collection (form etc...) without changing of current UI culture
        /// </summary>
        /// <param name="control">Control you want to localize</param>
        /// <param name="ResourceControl">THe control whose Resourceclass shall be used</param>
        public static void ApplyCulture(Control control, Control ResourceControl)
        {
            // change of controls
            ChangeControls(new ComponentResourceManager(ResourceControl.GetType()), control);
        }
        /// <summary>
        ///  Apply culture directly to control or control collection (form etc...) without changing of current UI culture
        /// </summary>
        /// <param name="control">Control you want to localize</param>
        /// <param name="resourceManager">The resource class of the control that shall be localized</param>
        
        public static void ApplyCulture(Control control, ComponentResourceManager resourceManager)
        {
            // change of controls
            ChangeControls(resourceManager, control);
        }

		/// <summary>
		/// Changes controls in tool strip collection using its resource manager.
		/// </summary>
		/// <param name="Resources">Collection of resources</param>
		/// <param name="tsi">Tool strip items to act on</param>
		static void ChangeToolStripItems(ComponentResourceManager Resources, ToolStripItem tsi)
		{
			// apply ressources on the tool strip item
			Resources.ApplyResources(tsi, tsi.Name);

			// check for drop down items
			if (tsi is ToolStripDropDownItem)
			{
				// iterate items
				foreach (ToolStripItem tsiChild in (tsi as ToolStripDropDownItem).DropDownItems)
				{
					// use recursive iteration
					ChangeToolStripItems(Resources, tsiChild);
				}
			}
		}

		/// <summary>
		/// Changes menu item using its resource manager.
		/// </summary>
		/// <param name="Resources">Collection of resources</param>
		/// <param name="mi">Menu item to act on</param>
		static void ChangeMenuItems(ComponentResourceManager Resources, MenuItem mi)
		{
			// apply ressources on the menu item; items made by a control itself have no name
			if (mi.Name != null)
				Resources.ApplyResources(mi, mi.Name);

			// iterate items
			foreach (System.Windows.Forms.MenuItem miCurr in mi.MenuItems)
			{
				// use recursive iteration
				ChangeMenuItems(Resources, miCurr);
			}
		}

        /// <summary>
        /// Changes a controls resource base on its resource manager
        /// </summary>
        /// <param name="Resources">Collection of resources</param>
        /// <param name="control">Control</param>
        static void ChangeControls(ComponentResourceManager Resources, Control control)
        {
            System.ComponentModel.ComponentResourceManager resources;
            if (!control.GetType().FullName.StartsWith("System.") && control.GetType().Assembly.GetManifestResourceInfo(control.GetType().FullName + ".resources") != null)
            {
                // refresh resource file of the control itself
                resources = new System.ComponentModel.ComponentResourceManager(control.GetType());
                ChangeControls(resources, control, "$this");
                if (Resources != null)
                    Resources.ApplyResources(control, control.Name);
            }
            else if (Resources != null)
                ChangeControls(Resources, control, control.Name);
            else
            {
                foreach (Control cCurr in control.Controls)
                    ChangeControls(null, cCurr);
            }
            if (control is ILocalizable)
            {
                (control as ILocalizable).CultureChanged();
            }
        }

		/// <summary>
		/// Refreshes resources on controls inside the main one.
		/// </summary>
		/// <param name="Resources">Collection of resources</param>
		/// <param name="CurrentControl">Control inside the main control</param>
		/// <param name="ControlName">Control name</param>
		static void ChangeControls(ComponentResourceManager Resources, Control CurrentControl, string ControlName)
		{
			// apply ressources on the CurrentControl
			Resources.ApplyResources(CurrentControl, ControlName);

			// check if the control is using any context menus
			if (CurrentControl.ContextMenu != null)
			{
				// iterate menu items and apply resources
				foreach (System.Windows.Forms.MenuItem miCurr in CurrentControl.ContextMenu.MenuItems)
				{
					ChangeMenuItems(Resources, miCurr);
				}
			}

			// check if the control is using any context strip menus
			if (CurrentControl.ContextMenuStrip != null)
			{
				// iterate menu items and apply resources
				foreach (ToolStripItem miCurr in CurrentControl.ContextMenuStrip.Items)
				{
					ChangeToolStripItems(Resources, miCurr);
				}
			}

			// check if the current control is a tool strip and apply resources
			if (CurrentControl is ToolStrip)
			{
				// cast
				ToolStrip ts = CurrentControl as ToolStrip;

				// iterate tool strip items
				foreach (ToolStripItem tsiCurr in ts.Items)
				{
					ChangeToolStripItems(Resources, tsiCurr);
				}
			}

			// check if the current control is a list view
			if (CurrentControl is ListView)
			{
				// cast
				ListView lv = CurrentControl as ListView;

				// iterate through groups and change them
				foreach (ListViewGroup lvgCurr in lv.Groups)
				{
					// apply resource
					Resources.ApplyResources(lvgCurr, lvgCurr.Name);
				}

				// iterate through columns and change them
				foreach (ColumnHeader chCurr in lv.Columns)
				{
					// apply resource
					Resources.ApplyResources(chCurr, chCurr.Name);
				}
			}

			// iterate over this control child controls recursively
			foreach (Control cCurr in CurrentControl.Controls)
			{
				// use recursion
				ChangeControls(Resources, cCurr);
			}
		}
	}
}
