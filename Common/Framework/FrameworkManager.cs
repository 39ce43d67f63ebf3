namespace Common.Framework
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Windows.Forms;
    using Common.Framework.CommandStack;


    public static class FrameworkManager
    {
        #region Fields

        /// <summary>
        /// For getting the guid to expose your IPropertyGridProvider
        /// </summary>
        public readonly static Guid PropertyGridGuid = new Guid("ac5adb15-5326-4248-8cd8-558463c61c8a");

        private static List<IAppPlugin> mPlugins = new List<IAppPlugin>();

        /// <summary>
        /// The CommandStack Object
        /// </summary>
        public static Common.Framework.CommandStack.CommandStack CommandStack = new Common.Framework.CommandStack.CommandStack();

        #endregion

        #region Properties

        /// <summary>
        /// The loaded plugins
        /// </summary>
        public static List<IAppPlugin> Plugins
        {
            get { return mPlugins; }
        }

        #endregion

        #region Methods

        public static IAppPlugin LoadPlugin(string AssemblyName)
        {
            string TypeName = null;

            AppDomainSetup ads = new AppDomainSetup();
            ads.ShadowCopyFiles = "false";
            ads.ApplicationName = "PluginDomain";
            ads.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;

            AppDomain ad = AppDomain.CreateDomain("PluginDomain", null, ads);
            
            // Check the plug-in assembly to see if it is a valid plug-in.
            // This is done in a separate application domain so that we can
            // unload the application domain if it isn't a valid plug-in.
            // Otherwise the assemblies cannot be unloaded and the user's
            // file will be locked.
            try
            {
                RemotePluginLoader rpl = (RemotePluginLoader)
                            ad.CreateInstanceFromAndUnwrap(typeof(RemotePluginLoader)
                            .Assembly.Location, typeof(RemotePluginLoader).FullName);

                TypeName = rpl.GetPluginTypeName(AssemblyName);
            }
            catch (Exception)
            {
                // this is unlikely to work, but we will try anyway.
            }
            
            // Remove the application domain that we used to try to load
            // the plug-in.
            AppDomain.Unload(ad);

            IAppPlugin aPlugin = null;

            // If the type name returned is not null we are going to want
            // to load this plugin.
            if (TypeName != null)
            {
                // In this case we will load the plug-in in the main application domain
                // Don't do the following in a try block because otherwise we won't know that
                // there is a problem with the plug-in.
                
                    Assembly MyAssembly = Assembly.Load(AssemblyName);
                    LoadPlugins(MyAssembly);
                    foreach (IAppPlugin loaded in mPlugins)
                        if (loaded.GetType().FullName == TypeName)
                            aPlugin = loaded;
            }

            return aPlugin;
        }

        public static void LoadPlugins(Assembly assembly)
        {
            foreach (Type aType in assembly.GetExportedTypes())
            {
                if (typeof(IAppPlugin).IsAssignableFrom(aType) && !aType.IsAbstract)
                {
                    IAppPlugin aPlugin = (IAppPlugin)assembly.CreateInstance(aType.FullName);
                    if (aPlugin != null && aPlugin.CanLoad())
                    {
                        mPlugins.Add(aPlugin);
                        aPlugin.Initialize();
                    }
                }
            }
        }

        public static void LoadPlugins(string[] AssemblyNames)
        {
            LoadPlugins(Assembly.GetEntryAssembly());
            foreach (string AssemblyName in AssemblyNames)
                LoadPlugin(AssemblyName);
        }

        public static void LoadAssemblies(string[] AssemblyNames)
        {
            foreach (string AssemblyName in AssemblyNames)
            {
                try
                {
                    Assembly.Load(AssemblyName);
                }
                catch
                {
                }
            }
        }

        public static void UnloadPlugins()
        {
            foreach(IAppPlugin aPlugin in mPlugins)
                aPlugin.Dispose();
        }

        public static void LoadAllReferencedAssemblies()
        {
            // Use a LinkedList so that we do not get issues with changing a collection while enumerating on it
            LinkedList<Assembly> AllAssemblies = new LinkedList<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            
            for (LinkedListNode<Assembly> Node = AllAssemblies.First; Node != null; Node = Node.Next)
            {
                Assembly aAssembly = Node.Value;
                if (!aAssembly.GlobalAssemblyCache)
                {
                    AssemblyName[] ReferencedAssemblies = aAssembly.GetReferencedAssemblies();

                    foreach (AssemblyName refAssembly in ReferencedAssemblies)
                    {
                        if (!refAssembly.Name.StartsWith("mscorlib") && !refAssembly.Name.StartsWith("System") && !refAssembly.Name.StartsWith("Microsoft"))
                        {
                            Assembly newAssembly = AppDomain.CurrentDomain.Load(refAssembly);
                            
                            if (!AllAssemblies.Contains(newAssembly))
                            {
                                AllAssemblies.AddLast(newAssembly);
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// The delegate for MainViewCreated
        /// </summary>
        private static EventHandler MainViewCreatedDelegate;

        /// <summary>
        /// Occurs when [main view created].
        /// </summary>
        public static event EventHandler MainViewCreated
        {
            add
            {
                EventHandler oldHandler;
                EventHandler tempHandler = MainViewCreatedDelegate;

                // Thread-safe method for adding a delegate
                do
                {
                    oldHandler = tempHandler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(oldHandler, value);
                    tempHandler = System.Threading.Interlocked.CompareExchange(ref MainViewCreatedDelegate, newHandler, oldHandler);
                } while (tempHandler != oldHandler);
            }
            remove
            {
                EventHandler oldHandler;
                EventHandler tempHandler = MainViewCreatedDelegate;

                // Thread-safe method for removing a delegate
                do
                {
                    oldHandler = tempHandler;
                    EventHandler newHandler = (EventHandler)Delegate.Remove(oldHandler, value);
                    tempHandler = System.Threading.Interlocked.CompareExchange(ref MainViewCreatedDelegate, newHandler, oldHandler);
                } while (tempHandler != oldHandler);
            }
        }

        /// <summary>
        /// Called on Initialize of the MainView to alert others that it was
        /// opened
        /// </summary>
        /// <param name="MainView">The main view that was created.</param>
        public static void OnMainViewCreated(IMainView MainView)
        {
            EventHandler handler = MainViewCreatedDelegate;
            if (handler != null)
            {
                handler (MainView, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The delegate for DialogShowing
        /// </summary>
        private static EventHandler<DialogOpeningEventArgs> DialogShowingDelegate;

        /// <summary>
        /// Occurs when a dialog is about to open.
        /// </summary>
        public static event EventHandler<DialogOpeningEventArgs> DialogOpening
        {
            add
            {
                EventHandler<DialogOpeningEventArgs> oldHandler;
                EventHandler<DialogOpeningEventArgs> tempHandler = DialogShowingDelegate;

                // Thread-safe method for adding a delegate
                do
                {
                    oldHandler = tempHandler;
                    EventHandler<DialogOpeningEventArgs> newHandler = (EventHandler<DialogOpeningEventArgs>)Delegate.Combine(oldHandler, value);
                    tempHandler = System.Threading.Interlocked.CompareExchange(ref DialogShowingDelegate, newHandler, oldHandler);
                } while (tempHandler != oldHandler);
            }
            remove
            {
                EventHandler<DialogOpeningEventArgs> oldHandler;
                EventHandler<DialogOpeningEventArgs> tempHandler = DialogShowingDelegate;

                // Thread-safe method for removing a delegate
                do
                {
                    oldHandler = tempHandler;
                    EventHandler<DialogOpeningEventArgs> newHandler = (EventHandler<DialogOpeningEventArgs>)Delegate.Remove(oldHandler, value);
                    tempHandler = System.Threading.Interlocked.CompareExchange(ref DialogShowingDelegate, newHandler, oldHandler);
                } while (tempHandler != oldHandler);
            }
        }

        /// <summary>
        /// Called when a dialog is opening to allow eventhandlers to
        /// change the result
        /// </summary>
        /// <param name="sender">The instance of the dialog</param>
        /// <param name="eventArgs">The <see cref="Common.Framework.DialogOpeningEventArgs"/> instance containing the event data.</param>
        public static void OnDialogShowing(object sender, DialogOpeningEventArgs eventArgs)
        {
            EventHandler<DialogOpeningEventArgs> handler = DialogShowingDelegate;
            if (handler != null)
                handler (sender, eventArgs);                       
        }

        /// <summary>
        /// Shows a dialog with a given name.  This method allows the dialog to be
        /// customized using the DialogShowing event.  This is generally used
        /// for scripting and testing.
        /// </summary>
        /// <param name="dlg">The dialog to show.</param>
        /// <param name="dialogName">Name of the dialog to show.</param>
        /// <param name="defaultResult">The default result to return.</param>
        /// <returns>The result from the dialog.</returns>
        public static DialogResult ShowDialog(string dialogName, Form dlg, DialogResult defaultResult)
        {
            bool dummy;
            return ShowDialog(dialogName, dlg, defaultResult, out dummy);
        }

        /// <summary>
        /// Shows a dialog with a given name.  This method allows the dialog to be
        /// customized using the DialogShowing event.  This is generally used
        /// for scripting and testing.
        /// </summary>
        /// <param name="dlg">The dialog to show.</param>
        /// <param name="dialogName">Name of the dialog to show.</param>
        /// <param name="defaultResult">The default result to return.</param>
        /// <param name="dialogSuppressed">If true, the dialog did not actually show on the screen</param>
        /// <returns>The result from the dialog.</returns>
        public static DialogResult ShowDialog(string dialogName, Form dlg, DialogResult defaultResult, out bool dialogSuppressed)
        {
            DialogOpeningEventArgs openArgs = new DialogOpeningEventArgs(dialogName, dlg, defaultResult);
            FrameworkManager.OnDialogShowing(dlg, openArgs);

            if (openArgs.ShowDialog == true)
                openArgs.DialogResult = dlg.ShowDialog();

            dialogSuppressed = (openArgs.ShowDialog == false);

            return openArgs.DialogResult;
        }

        /// <summary>
        /// Shows a MessageBox with a given name.  This method allows the MessageBox to be
        /// customized using the DialogShowing event.  This is generally used for
        /// scripting and testing and to avoid showing the MessageBox.
        /// </summary>
        /// <param name="dialogName">Name of the MessageBox.</param>
        /// <param name="text">The text to display in the message box.</param>
        /// <param name="caption">The text to display in the title bar of the message box.</param>
        /// <param name="buttons">One of the MessageBoxButtons values that specifies which buttons to display in the message box.</param>
        /// <param name="icon">One of the MessageBoxIcon values that specifies which icon to display in the message box.</param>
        /// <param name="defaultButton">One of the MessageBoxDefaultButton values that specifies the default button for the message box.</param>
        /// <returns>The result from the message box, or the result set by the event if it was not shown.</returns>
        public static DialogResult ShowMessageBox(string dialogName, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            DialogResult defaultResult = DialogResult.OK;

            // Determine the default return result
            switch (buttons)
            {
                case MessageBoxButtons.OK:
                case MessageBoxButtons.OKCancel:
                    switch (defaultButton)
                    {
                        case MessageBoxDefaultButton.Button1:
                            defaultResult = DialogResult.OK;
                            break;
                        case MessageBoxDefaultButton.Button2:
                            defaultResult = DialogResult.Cancel;
                            break;
                    }
                    break;
                case MessageBoxButtons.YesNoCancel:
                case MessageBoxButtons.YesNo:
                    switch (defaultButton)
                    {
                        case MessageBoxDefaultButton.Button1:
                            defaultResult = DialogResult.Yes;
                            break;
                        case MessageBoxDefaultButton.Button2:
                            defaultResult = DialogResult.No;
                            break;
                        case MessageBoxDefaultButton.Button3:
                            defaultResult = DialogResult.Cancel;
                            break;
                    }
                    break;
                case MessageBoxButtons.RetryCancel:
                    switch (defaultButton)
                    {
                        case MessageBoxDefaultButton.Button1:
                            defaultResult = DialogResult.Retry;
                            break;
                        case MessageBoxDefaultButton.Button2:
                            defaultResult = DialogResult.Cancel;
                            break;
                    }
                    break;
                case MessageBoxButtons.AbortRetryIgnore:
                    switch (defaultButton)
                    {
                        case MessageBoxDefaultButton.Button1:
                            defaultResult = DialogResult.Abort;
                            break;
                        case MessageBoxDefaultButton.Button2:
                            defaultResult = DialogResult.Retry;
                            break;
                        case MessageBoxDefaultButton.Button3:
                            defaultResult = DialogResult.Ignore;
                            break;
                    }
                    break;
            }

            // Construct the arguments for the shown event.  Since the dialog is being created here, we don't want to pass the dialog object.
            DialogOpeningEventArgs openArgs = new DialogOpeningEventArgs(dialogName, defaultResult);
            FrameworkManager.OnDialogShowing(null, openArgs);

            if (openArgs.ShowDialog == true)
                return MessageBox.Show(text, caption, buttons, icon, defaultButton);

            // if it was not to be shown then return the result from the event
            else
                return openArgs.DialogResult;

        }

        #endregion
    }
}
