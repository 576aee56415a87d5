/*
 * When constructed, stores the running add-in's type name and instance in static fields;
 * PostNoLicense later uses that name in a translated message box.
 */
using JalriTix.Cad.Rme.Utils;
using System;
using System.Windows.Forms;


using JalriTix.Localizator;
using JalriTix.Utils;



namespace JalriTix.Cad.Rme.Utils
{
   

    public class BaseLicensedApplication:BaseApplication
    {
        bool isLicensed = false;
        public static string Appname = "";
        public static BaseLicensedApplication MyLicenseInstance { get; set; }
        /// <summary>
        /// A new instance's isLicensed is still false here, so each construction overwrites Appname
        /// and MyLicenseInstance with this object.
        /// </summary>
        public BaseLicensedApplication()
        {
            CheckLicense();
        }

        private void CheckLicense()
        {
            try
            {
                if (IsLicensed == false)
                {
                    Appname = this.GetType().Name;
                    MyLicenseInstance = this;

                }
            }
            catch (Exception e)
            {
                // Failures are shown to the user instead of escaping the constructor.
                MessageBox.Show(e.GetExceptionMessageComplex());
            }
        }

        public BaseLicensedApplication GetMyInstance()
        {
            return this;
        }

        public bool IsLicensed
        {
            get { return isLicensed; }
            set { isLicensed = value; }
        }

        public void PostNoLicense()
        {
            MessageBox.Show(string.Format(TranslationProvider.GetTranslation("Couldn't find a license for") + " {0}", Appname));
        }
    }


}
