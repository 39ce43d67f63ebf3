/*
 * A partial data setup held under a device instance. Deleting it first removes it from the parent
 * DeviceInstance's list, then runs the partial setup's own removal.
 */
using System.Collections.Generic;

using System.Xml.Serialization;
using Common.Framework.ImportExport;
using Common.Framework.Document;
using Common.Framework;
using Common;


namespace MAT.Document
{
   public class PartialDataSetupReference : PartialDataSetup
   {
      public override bool CanCopy
      {
         get
         {
            return true;
         }
      }
      protected override void OnDelete ()
      {
         (Parent as DeviceInstance).PartialSetups.Remove(this);
         base.OnDelete ();
      }
   }
}
