using System.Windows.Forms;
using System.Reflection;

using JalriTix.Cad.Acd.RegDL.Register;

namespace JalriTix.Cad.Acd.RegDL
{
    /// <summary>
    /// this class extends the Registerhandler_for_normal_autocad mechanism with extend the context menue
    /// </summary>
    public static class RegisterMyContextmenu
    {
        /// <summary>
        /// Registers the command methods of a given assembly for the context menu.
        /// This eases developement for own contextmenues.
        /// </summary>
        /// <param name="assemb"></param>
        public static void RegisterAssemblyForContext(Assembly assemb)
        {
            // The call returns true when the loader file already existed. Only a new file asks for
            // a restart, because the menu is built from the files when it is initialized. This
            // needs an active document.
            if (!RegistryUpdate.RegisterForDemandLoading(assemb,true,true,true,false))
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("Please restart AutoCAD" +
                    " to load the new contextmenu for {0}!\n", assemb.FullName);
            }
        }
    }
}
