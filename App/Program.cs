using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Common.Framework;
using Common.Framework.Localisation;

[assembly: InternalsVisibleTo("MAT.Tests")]
// Read by DumpWriter.Initialize for its dump file names; the same as the product version the program had
[assembly: AssemblyFileVersion("0.0.0.0")]

namespace App
{
    /// <summary>
    /// The start of the program. /regserver and /unregserver register or unregister the COM
    /// server and end; /Embedding (given by COM when it starts the server) marks the program as
    /// embedded. Otherwise the calibration plug-in is created and joined to the main window as
    /// soon as the window exists.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Started by COM as a local server
        /// </summary>
        public static bool IsEmbedded { get; private set; }

        [STAThread]
        public static int Main(string[] args)
        {
            foreach (string arg in args)
            {
                switch (arg.TrimStart('/', '-').ToLowerInvariant())
                {
                    case "regserver":
                        MAT.COM.Application.Register(typeof(MAT.COM.Application));
                        return 0;
                    case "unregserver":
                        MAT.COM.Application.Unregister(typeof(MAT.COM.Application));
                        return 0;
                    case "embedding":
                        IsEmbedded = true;
                        break;
                }
            }

            // The program's own handler of errors that nothing catches
            Common.Debugging.DumpWriter.Initialize();
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
            Splasher.Show(typeof(SplashForm));
            System.Windows.Forms.Application.Run(CreateMainWindow());
            MAT.MATManager.Dispose();
            return 0;
        }

        /// <summary>
        /// Creates the plug-in and the main window, which the plug-in joins when the window is
        /// created
        /// </summary>
        internal static MainWindow CreateMainWindow()
        {
            // The toolbox and file type texts are looked up under "MAT."
            LocalizedStore.AddResourceManager("MAT", "App.Properties.Resources", typeof(Program).Assembly);

            MAT.MainWindowPlugin plugIn = new MAT.MainWindowPlugin();
            FrameworkManager.MainViewCreated += delegate(object sender, EventArgs e)
            {
                plugIn.SetMainView((IMainView)sender);
            };
            return new MainWindow();
        }
    }
}
