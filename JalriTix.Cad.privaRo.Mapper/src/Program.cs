/*
 * Runs the mapper dialog as a single instance, guarded by a named mutex, passing it the first
 * command-line argument when that argument is present and non-empty. A second launch shows a
 * translated "already running" message instead, and uses that argument as the language.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using JalriTix.Localizator;
using JalriTix.Cad.Mep.Manufacturer;
using System.Reflection;

namespace JalriTix.Cad.privaRo.Mapper
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Mutex mutex = new Mutex(false, @"{504D6272-305D-45C7-9B53-8507F397B3EF}");
            // A zero timeout returns at once; true means this process now owns the mutex, false
            // means another instance holds it.
            if (mutex.WaitOne(0, false))
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);               

                // A null array, no arguments or an empty first argument opens the dialog without a
                // parameter.
                if (args == null || args.Count() == 0 || String.IsNullOrEmpty(args[0]))
                    Application.Run(new Mapper_DLG());
                else
                    Application.Run(new Mapper_DLG(args[0]));

                mutex.Close();
            }
            else
            {
                if (args != null && args.Count() != 0 && !String.IsNullOrEmpty(args[0]))
                {
                    // In this branch the first argument is used as a language name, not as input
                    // for the dialog.
                    TranslationProvider.SetLanguage(args[0]);
                    TranslationProvider translationProvider = new TranslationProvider();
                    translationProvider.InitializeTranslation(Assembly.GetExecutingAssembly().Location);
                }

                MessageBox.Show(TranslationProvider.GetTranslation("Application is already running!"));
            }
        }
    }
}
