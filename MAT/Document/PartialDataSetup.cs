/*
 * A data setup that device instances of a firmware can share, exported as its own file type and
 * exposed to COM through IPartialDataSetup. Deleting it detaches it from every referencing device
 * instance and from its firmware before the inherited delete runs. Pasting merges data setup items
 * by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Runtime.InteropServices;
using Common.Framework.ImportExport;
using Common.Framework.Localisation;


namespace MAT.Document
{
   [
   Guid ("4C33D460-69D8-47EC-8F9C-C6A791033F3B"),
   ClassInterface (ClassInterfaceType.None),
   ComDefaultInterface (typeof (COM.IPartialDataSetup)),
   ExportToFile (typeof (PartialDataSetup), "MAT.FileType_PartialDataSetup", "*.matpex"),
   ComVisible (true),
   LocalizedObject ("App.MAT.Project.Properties.DocumentItems", typeof(PartialDataSetup))
   ]
   public class PartialDataSetup : DataSetup, COM.IPartialDataSetup
   {
      #region Commonly used stuff
      public override System.Boolean CanCopy 
      { 
         get 
         {
            return true; 
         } 
      }
      
      /// <summary>
      /// Removes this setup from each project device instance that lists it, then from the
      /// firmware's own list, before the inherited deletion.
      /// </summary>
      protected override void OnDelete()
      {
         foreach (DeviceInstance deviceInstance in Firmware.Project.DeviceInstances)
         {
            if (deviceInstance.PartialSetups.Contains(this))
            {
               deviceInstance.PartialSetups.Remove(this);
            }
         }

         Firmware.PartialSetups.Remove(this);
         // Inherited
         base.OnDelete ();
      }
      public override Boolean CanPaste(Type pasteType)
      {
         // Accepts DataSetupItem and any type derived from it.
         return typeof(DataSetupItem).IsAssignableFrom(pasteType);
      }

      /// <summary>
      /// A pasted item is added, or gives its value to the item of the same name
      /// </summary>
      public override Boolean Paste(object pasteChild)
      {
         IDataSetupItem item = pasteChild as IDataSetupItem;
         // A merge returns the result of AssignFrom, while an append always reports true.
         IDataSetupItem existing = Find(item.Name);
         if (existing != null)
         {
            return existing.AssignFrom(item);
         }
         Items.Add(item);
         return true;
      }


      /// <summary>
      /// COM callers get an array snapshot of the items, not the live list.
      /// </summary>
      object COM.IPartialDataSetup.Items { [System.Diagnostics.DebuggerNonUserCode] get { return this.Items.ToArray (); } }
      COM.IFirmware COM.IPartialDataSetup.Firmware { [System.Diagnostics.DebuggerNonUserCode] get { return this.Firmware; } }
      #endregion // Commonly used stuff
   }
}
