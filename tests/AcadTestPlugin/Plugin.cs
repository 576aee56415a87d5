// Test plug-in for the AutoCAD host program: runs JalriTix.Cad.Acd's layer-prefix helper as commands.
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using JalriTix.Cad.Acd.Utilities;

namespace AcadTestPlugin
{
    public class Plugin : IExtensionApplication
    {
        public void Initialize()
        {
            Application.Idle += (s, e) => Idles++;
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("AcadTestPlugin initialized\n");
        }

        public void Terminate()
        {
            System.Console.WriteLine("AcadTestPlugin terminated after " + Idles + " idle events");
        }

        static int Idles;

        [CommandMethod("AcadTest", "ACDLAYERPREFIX", CommandFlags.Modal)]
        public void LayerPrefix() => new LayerTools().Layerprefix();

        /// <summary>Sends the prefix command to the command line, with its answer.</summary>
        [CommandMethod("AcadTest", "ACDPREFIXSENT", CommandFlags.Modal)]
        public void PrefixSent() => General.SendString("_ACDLAYERPREFIX Sent_\n");
    }
}
