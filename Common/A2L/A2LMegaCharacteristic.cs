/*
 * Adds a MEGA IF_DATA block to a characteristic and decides whether the value may be edited in the
 * UI or internally. ReadOnlyUI checks its conditions in a fixed order: memory layout, then the
 * limit range, then the A2L read-only flag, then two static switches. ReadWriteInternal builds on
 * it and falls back to the access flag of the IF_DATA block.
 */
namespace Common.A2L
{
    #region -> A2LMegaCharacteristic

    [A2LAttribute("CHARACTERISTIC", 9, A2LOverrideType = typeof(A2LCharacteristic))]
    public class A2LMegaCharacteristic : A2LCharacteristic
    {
        /// <summary>
        /// These are process-wide switches shared by every instance, so changing one alters
        /// ReadOnlyUI for all characteristics at once.
        /// </summary>
        public static bool IGNORE_A2L_READONLY = false;
        public static bool EXTEND_INTERNAL_RW = false;

        #region -> IfDataMega

        private A2LMegaCharacteristicIfData mIfDataMega;

        [A2LKeyword("IF_DATA", ElementName = "MEGA", IsLateBinding = true)]
        public A2LMegaCharacteristicIfData IfDataMega
        {
            get { return mIfDataMega; }
            set { mIfDataMega = value; }
        }

        #endregion

        #region -> ReadOnly

        public bool ReadOnlyUI
        {
            get
            {
                if (MemoryLayout != null && MemoryLayout.ReadOnly)
                    return true;

                // Equal or inverted limits, for example 5 and 5, leave no editable range, so this
                // check wins even over the two switches below.
                if(LowerLimit >= UpperLimit)
                    return true;

                if (!IsReadOnly)
                    return false;

                if (IGNORE_A2L_READONLY)
                    return false;

                if (EXTEND_INTERNAL_RW && mIfDataMega != null && mIfDataMega.InternalReadWriteAccess)
                    return false;

                return true;
            }
        }

        #endregion

        #region -> ReadOnlyInternal
        
        public bool ReadWriteInternal
        {
            get
            {
                if (!ReadOnlyUI)
                    return true;

                // Without an IF_DATA block, only characteristics that are writable in the UI are
                // writable internally.
                if (mIfDataMega == null)
                    return false;

                return mIfDataMega.InternalReadWriteAccess;
            }
        }

        #endregion

   
    }

    #endregion
}
