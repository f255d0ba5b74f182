/*
 * Sets two process-wide static settings before WPF startup continues. One says whether the app was
 * started directly, based on the command-line arguments. The other is a two-letter language code
 * read from a per-user registry value. Both are set before base.OnStartup runs, so Startup event
 * handlers and the main window can already read them.
 */
using System.Data;
using System.Windows;
using Microsoft.Win32;

namespace LabelDesigner
{
    public partial class App : Application
    {
        /// <summary>
        /// True unless an argument "wss" is passed at startup.
        /// </summary>
        public static bool bDirectStart = true;
        public static string sLanguage = "en";

        protected override void OnStartup(StartupEventArgs e)
        {
            foreach (string arg in e.Args)
            {
                if (arg == "wss")
                {
                    // The match is exact and case-sensitive, and one match is enough, so the loop
                    // stops there.
                    bDirectStart = false;
                    break;
                }
            }
            int i;
            try
            {
               // A missing key or value yields null, and unboxing null or a non-int value throws;
               // the empty catch then keeps the default "en".
               i = (int)Registry.GetValue(@"HKEY_CURRENT_USER\Software\Beltetra Computing\ProServeScript\4.0\Options", "Language", null);
                switch (i)
                {
                    case 1000: sLanguage = "de"; break;
                    case 2000: sLanguage = "en"; break;
                    case 3000: sLanguage = "fr"; break;
                    case 4000: sLanguage = "it"; break;
                    case 5000: sLanguage = "es"; break;
                    case 6000: sLanguage = "pt"; break;
                    case 7000: sLanguage = "pl"; break;
                    case 8000: sLanguage = "cz"; break;
                    case 9000: sLanguage = "nl"; break;
                    case 10000: sLanguage = "hu"; break;
                    case 11000: sLanguage = "jp"; break;
                    case 12000: sLanguage = "ru"; break;
                    case 13000: sLanguage = "dk"; break;
                    case 14000: sLanguage = "cn"; break;
                    case 15000: sLanguage = "fi"; break;
                    case 16000: sLanguage = "no"; break;
                    case 17000: sLanguage = "tr"; break;
                    default: sLanguage = "en"; break;
                }
            }
            catch
            {
            }

            base.OnStartup(e);
        }
    }
}
