/*
 * Maps the "MEGA" IF_DATA blocks found under characteristics, measurements and modules onto typed
 * objects, with each property tied by an attribute to a keyword or positional parameter.
 * Characteristic and measurement blocks share a base that turns the semicolon-separated HEADER_X
 * text into per-index labels and falls back to numbers counted from HEADER_X_BASE. The module
 * block holds identification strings with spaces removed and a reset delay that reverts to 25
 * outside its allowed range. Nested CONNECTION blocks choose which connection class is accepted
 * and supply command delays that application settings can override.
 */
using System;

namespace Common.A2L
{
   [A2LAttribute("IF_DATA", 0, A2LParentType = typeof(A2LCharacteristic), ElementName = "MEGA")]
   public class A2LMegaCharacteristicIfData : A2LMegaCharMeasIfData
   {
      bool mInternalReadWriteAccess;

      [A2LKeywordAttribute("INTERNAL_RW", IsFlag = true)]
      public bool InternalReadWriteAccess
      {
         get { return mInternalReadWriteAccess; }
         set { mInternalReadWriteAccess = value; }
      }
   }

   [A2LAttribute("IF_DATA", 0, A2LParentType = typeof(A2LMeasurement), ElementName = "MEGA")]
   public class A2LMegaMeasurementIfData : A2LMegaCharMeasIfData
   {
      bool mIsAsciiString;

      [A2LKeywordAttribute("ASCII_STRING", IsFlag = true)]
      public bool IsAsciiString
      {
         get { return mIsAsciiString; }
         set { mIsAsciiString = value; }
      }
   }
   
   /// <summary>
   /// Shared base for the characteristic and measurement blocks; its only job is header labelling
   /// through HeaderX, HeaderXBase and GetHeader.
   /// </summary>
   public abstract class A2LMegaCharMeasIfData : A2LElement
   {
      /// <summary>
      /// Numbering starts at 1 unless HEADER_X_BASE sets it, so with no labels index 0 yields "1".
      /// </summary>
      int mHeaderXBase = 1;
      string mHeaderX;
      /// <summary>
      /// Stays null until HeaderX is set, in which case GetHeader always uses the numeric fallback.
      /// </summary>
      string[] mHeaders;

      /// <summary>
      /// Lets callers without a block still get a label; a null block numbers from 1, like the
      /// default base, e.g. index 2 gives "3".
      /// </summary>
      public static string GetHeader(A2LMegaCharMeasIfData ifData, int index)
      {
         if (ifData == null)
            return String.Format("{0}", 1 + index);
         return ifData.GetHeader(index);
      }

      /// <summary>
      /// Constant that matches the ElementName in the class attributes.
      /// </summary>
      public string Name
      {
         get { return "MEGA"; }
      }

      [A2LKeywordAttribute("HEADER_X_BASE")]
      public int HeaderXBase
      {
         get { return mHeaderXBase; }
         set { mHeaderXBase = value; }
      }

      [A2LKeywordAttribute("HEADER_X")]
      public string HeaderX
      {
         get { return mHeaderX; }
         set
         {
            mHeaderX = value;
            // Re-splitting on every set keeps mHeaders in step with the last HeaderX; the value
            // must not be null, and empty segments stay as empty labels, e.g. "A;;C" gives "A", ""
            // and "C".
            mHeaders = mHeaderX.Split(';');
         }
      }

      /// <summary>
      /// Returns the split label when the index is inside the array, otherwise mHeaderXBase + index
      /// as text; e.g. HeaderX "A;B" with base 1 gives "B" for index 1 and "6" for index 5.
      /// </summary>
      public string GetHeader(int index)
      {
         try
         {
            if (mHeaders != null && index >= 0 && index < mHeaders.Length)
               return mHeaders[index];
         }
         catch (IndexOutOfRangeException)
         {
         }
         return String.Format("{0}", mHeaderXBase + index);
      }
   }

   /// <summary>
   /// Module-level block with identification, class names, reset delay and nested connection
   /// definitions.
   /// </summary>
   [A2LAttribute("IF_DATA", 0, A2LParentType = typeof(A2LModule), ElementName = "MEGA")]
   public class A2LMegaModuleIfData : A2LElement
   {
      string mDeviceClassName;
      /// <summary>
      /// The two class names keep these defaults unless their MATCLASS_ keywords set them.
      /// </summary>
      string mFirmwareClassName = "Firmware";
      string mDeviceInstanceClassName = "DeviceInstance";
      string mIdentControlUnit;
      string mIdentFirmware;
      string mIdentSerial;
      /// <summary>
      /// Stored as set; the range rule is applied in the ResetDelay getter.
      /// </summary>
      int mResetDelay = 25;

      public string Name
      {
         get { return "MEGA"; }
      }

      [A2LKeywordAttribute("DEVICECLASS")]
      public string DeviceClassName
      {
         get { return mDeviceClassName; }
         set { mDeviceClassName = value; }
      }

      [A2LKeywordAttribute("MATCLASS_FIRMWARE")]
      public string FirmwareClassName
      {
         get { return mFirmwareClassName; }
         set { mFirmwareClassName = value; }
      }

      [A2LKeywordAttribute("MATCLASS_DEVICEINSTANCE")]
      public string DeviceInstanceClassName
      {
         get { return mDeviceInstanceClassName; }
         set { mDeviceInstanceClassName = value; }
      }

      [A2LKeywordAttribute("IDENT_CONTROLUNIT")]
      public string IdentControlUnit
      {
         get { return mIdentControlUnit; }
         // Spaces are removed on set, so "12 34" is stored as "1234"; the value must not be null.
         set { mIdentControlUnit = value.Replace(" ", ""); }
      }

      [A2LKeywordAttribute("IDENT_FIRMWARE")]
      public string IdentFirmware
      {
         get { return mIdentFirmware; }
         set { mIdentFirmware = value.Replace(" ", ""); }
      }

      [A2LKeywordAttribute("IDENT_SERIAL")]
      public string IdentSerial
      {
         get { return mIdentSerial; }
         set { mIdentSerial = value.Replace(" ", ""); }
      }

      [A2LKeywordAttribute("RESET_DELAY")]
      public int ResetDelay
      {
         // Any stored value below 25 or above 30000 reads back as 25, e.g. 10 and 40000 give 25
         // while 500 stays 500.
         get { return (mResetDelay < 25 || mResetDelay > 30000) ? 25 : mResetDelay; }
         set { mResetDelay = value; }
      }

      /// <summary>
      /// Nested block, one level below the module IF_DATA block, that describes one way to reach
      /// the device.
      /// </summary>
      [A2LAttribute("CONNECTION", 1, A2LParentType = typeof(A2LMegaModuleIfData))]
      public class Connection : A2LElement
      {
         public enum eType 
         {
            CAN,
            MEGA_USB
         }
         /// <summary>
         /// Filled from the first positional parameter of the block.
         /// </summary>
         eType mType;
         int mVendor;
         int mProduct;
         /// <summary>
         /// Per-command delay defaults, used when neither the file nor the application settings
         /// supply a value.
         /// </summary>
         int mDelayCmProgram1 = 1;
         int mDelayCmProgram2 = 5;
         int mDelayCmClear = 200;
         int mDelayCmMove = 180;
         int mDelayCmConnect = 0;
         int mDelayCmOther = 0;

         [A2LParameterAttribute(0)]
         public eType Type
         {
            get { return mType; }
            set { mType = value; }
         }

         [A2LKeywordAttribute("VENDOR")]
         public int Vendor
         {
            get { return mVendor; }
            set { mVendor = value; }
         }

         [A2LKeywordAttribute("PRODUCT")]
         public int Product
         {
            get { return mProduct; }
            set { mProduct = value; }
         }

         /// <summary>
         /// CAN accepts only a LevelXConnection and MEGA_USB only a USBConnection; a null
         /// connection or any other type gives false.
         /// </summary>
         public bool IsConnectionSupported(MAT.Comm.IConnection connection)
         {
            switch (mType)
            {
               case eType.CAN: return connection is MAT.Comm.LevelX.LevelXConnection;
               case eType.MEGA_USB: return connection is MAT.Comm.USB.USBConnection;
            }
            return false;
         }

         /// <summary>
         /// Each delay getter prefers the matching application setting when it is zero or more and
         /// uses the stored value when the setting is negative; e.g. setting -1 with file value 3
         /// gives 3, setting 0 gives 0.
         /// </summary>
         [A2LKeywordAttribute("DELAY_CCP_PROGRAM1")]
         public int DelayCmProgram1
         {
            get
            {
               return App.Properties.Settings.Default.DelayCcpPROGRAMM1 < 0 ?
                  mDelayCmProgram1 : App.Properties.Settings.Default.DelayCcpPROGRAMM1;
            }
            set { mDelayCmProgram1 = value; }
         }

         [A2LKeywordAttribute("DELAY_CCP_PROGRAM2")]
         public int DelayCmProgram2
         {
            get
            {
               return App.Properties.Settings.Default.DelayCcpPROGRAMM2 < 0 ?
                  mDelayCmProgram2 : App.Properties.Settings.Default.DelayCcpPROGRAMM2;
            }
            set { mDelayCmProgram2 = value; }
         }

         [A2LKeywordAttribute("DELAY_CCP_CLEAR")]
         public int DelayCmClear
         {
            get
            {
               return App.Properties.Settings.Default.DelayCcpCLEAR < 0 ?
                  mDelayCmClear : App.Properties.Settings.Default.DelayCcpCLEAR;
            }
            set { mDelayCmClear = value; }
         }

         [A2LKeywordAttribute("DELAY_CCP_MOVE")]
         public int DelayCmMove
         {
            get
            {
               return App.Properties.Settings.Default.DelayCcpMOVE < 0 ?
                  mDelayCmMove : App.Properties.Settings.Default.DelayCcpMOVE;
            }
            set { mDelayCmMove = value; }
         }

         [A2LKeywordAttribute("DELAY_CCP_CONNECT")]
         public int DelayCmConnect
         {
            get
            {
               return App.Properties.Settings.Default.DelayCcpCONNECT < 0 ?
                  mDelayCmConnect : App.Properties.Settings.Default.DelayCcpCONNECT;
            }
            set { mDelayCmConnect = value; }
         }
         
         [A2LKeywordAttribute("DELAY_CCP_OTHER")]
         public int DelayCmOther
         {
            get
            {
               return App.Properties.Settings.Default.DelayCcpOther < 0 ?
                  mDelayCmOther : App.Properties.Settings.Default.DelayCcpOther;
            }
            set { mDelayCmOther = value; }
         }
      }
   }
}
