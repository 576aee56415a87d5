using JalriTix.Cad.Ame.privaRo;
using JalriTix.Cad.Mep.Manufacturer.Export;

namespace Belmevex.Suite.ACD.UI.privaRo.Export
{
    /// <summary>The privaRo export of the selected ducts and fittings, and its property set on them.</summary>
    public class Export
    {
        public void pickSelections()
        {
            new KlimaxExporter_MemberDataCollection().StartExport(FileFormat.IMP);
        }

        public void pickSelectionsXML()
        {
            new KlimaxExporter_MemberDataCollection().StartExport(FileFormat.XML);
        }

        public void addPset()
        {
            new KlimaxExporter_MemberDataCollection().AddPSetToSelectedMembers();
        }
    }
}
