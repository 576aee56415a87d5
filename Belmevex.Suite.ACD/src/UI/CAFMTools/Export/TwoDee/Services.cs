using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using JalriTix.Cad.Aca.Updater;
using JalriTix.Cad.Aca.Utils;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Belmevex.Suite.ACD.UI.CAFMTools.Export.TwoDee
{
    /// <summary>
    /// The CAFM tools on the active drawing: space areas and room relations through the
    /// architecture library, and the blocks with their attributes out to a CSV file.
    /// </summary>
    public class Services
    {
        public void UpdateSpaceAreas()
        {
            Updater_Space.UpdateSpaceAreas();
        }

        public void FindRoomRelationsForBlocks()
        {
            new RoomRelations().FindRoomRelations();
        }

        /// <summary>
        /// Writes a row per block reference in model space: handle, block name, then a column per
        /// attribute tag (the tags of all blocks); the file name comes from the editor.
        /// </summary>
        public void ExportBlocksToCsv()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var file = doc.Editor.GetFileNameForSave(new PromptSaveFileOptions("CSV file for the block attributes") { Filter = "CSV (*.csv)|*.csv" });
            if (file.Status != PromptStatus.OK)
                return;

            var rows = new List<(string handle, string name, Dictionary<string, string> attributes)>();
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                var modelSpace = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(doc.Database), OpenMode.ForRead);
                foreach (ObjectId id in modelSpace)
                {
                    if (tr.GetObject(id, OpenMode.ForRead) is BlockReference block)
                    {
                        var attributes = new Dictionary<string, string>();
                        foreach (ObjectId attId in block.AttributeCollection)
                        {
                            var attribute = (AttributeReference)tr.GetObject(attId, OpenMode.ForRead);
                            attributes[attribute.Tag] = attribute.TextString;
                        }
                        rows.Add((block.Handle.ToString(), block.Name, attributes));
                    }
                }
                tr.Commit();
            }

            var tags = rows.SelectMany(r => r.attributes.Keys).Distinct().ToList();
            var lines = new List<string> { Line(new[] { "Handle", "Block" }.Concat(tags)) };
            lines.AddRange(rows.Select(r => Line(new[] { r.handle, r.name }.Concat(tags.Select(t => r.attributes.TryGetValue(t, out var v) ? v : "")))));
            File.WriteAllLines(file.StringResult, lines);
            doc.Editor.WriteMessage($"\n{rows.Count} blocks written to {file.StringResult}\n");
        }

        private static string Line(IEnumerable<string> cells)
        {
            return string.Join(",", cells.Select(c => c.IndexOfAny(new[] { ',', '"', '\n' }) < 0 ? c : "\"" + c.Replace("\"", "\"\"") + "\""));
        }
    }
}
