/*
 * Stands in for the missing splash screen helper of the start: Show opens a splash form of the
 * given type, Status passes a progress text to it (when it is an ISplashForm) and Close closes
 * it. The form lives on the calling thread and is repainted on every change; Show and Close do
 * nothing when there is nothing to do, so both are safe to call at any time.
 */
using System;
using System.Windows.Forms;

using Common.Framework;

namespace App
{
    public static class Splasher
    {
        private static Form mSplashForm;
        private static string mStatus = string.Empty;

        /// <summary>
        /// Opens a splash form of the given type (a Form with a parameterless constructor)
        /// unless one is open already
        /// </summary>
        public static void Show(Type splashFormType)
        {
            if (mSplashForm != null || splashFormType == null)
                return;
            mSplashForm = Activator.CreateInstance(splashFormType) as Form;
            if (mSplashForm == null)
                return;
            if (mSplashForm is ISplashForm)
                (mSplashForm as ISplashForm).SetStatusInfo(mStatus);
            mSplashForm.Show();
            mSplashForm.Update();
        }

        /// <summary>
        /// Closes the splash form, if one is open
        /// </summary>
        public static void Close()
        {
            Form splashForm = mSplashForm;
            mSplashForm = null;
            mStatus = string.Empty;
            if (splashForm == null)
                return;
            splashForm.Close();
            splashForm.Dispose();
        }

        /// <summary>
        /// The progress text shown on the splash form
        /// </summary>
        public static string Status
        {
            get { return mStatus; }
            set
            {
                mStatus = value ?? string.Empty;
                ISplashForm splashForm = mSplashForm as ISplashForm;
                if (splashForm != null)
                {
                    splashForm.SetStatusInfo(mStatus);
                    mSplashForm.Update();
                }
            }
        }
    }
}
