/*
 * Places PfV opening families where MEP curves cross walls or slabs, and writes their tag
 * parameters. The Create commands first check GlobalSettingsPfV.Instance.Proceed(). They then
 * either let the user pick elements or take every MEPCurve of the document, and hand the list to
 * PlaceCutouts. PlaceCutouts walks every wall or floor, groups the crossing elements and calls
 * Place for each group inside one transaction. Place sizes the opening from the clipped bounding
 * boxes through an Intersection object, chooses the family type by host, PfV type and shape, and
 * writes sizes through SetParameter.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Belmevex.Tracker;
using JalriTix.Cad.Rme.AEC;
using Serilog.Events;

namespace JalriTix.Cad.Rme.CutOut.PfV
{
    /// <summary>
    /// Places the PfV families (the types chosen in the PfV settings) where MEP elements cross walls and slabs.
    /// </summary>
    public partial class CutOuts
    {
        /// <summary>
        /// Receives the placement count and the errors for family types that cannot be found.
        /// </summary>
        private readonly ILogManager log;

        public CutOuts(ILogManager log)
        {
            this.log = log;
        }

        /// <summary>
        /// The six Create commands differ only in host and PfV type; each returns Failed when the
        /// settings refuse to proceed, otherwise Succeeded after placement.
        /// </summary>
        public Result CreateSlavePfVWall(ExternalCommandData commandData, ref string message, ref Result res)
        {
            return Create(commandData, PfVHost.Wall, PfVType.Slave);
        }

        public Result CreateSlavePfVFloor(ExternalCommandData commandData)
        {
            return Create(commandData, PfVHost.Slab, PfVType.Slave);
        }

        public Result CreateMasterPfVWall(ExternalCommandData commandData)
        {
            return Create(commandData, PfVHost.Wall, PfVType.Master);
        }

        public Result CreateMasterPfVFloor(ExternalCommandData commandData)
        {
            return Create(commandData, PfVHost.Slab, PfVType.Master);
        }

        public Result CreateSlitPfVWall(ExternalCommandData commandData, ref string message, ref Result res)
        {
            return Create(commandData, PfVHost.Wall, PfVType.Slit);
        }

        public Result CreateSlitPfVFloor(ExternalCommandData commandData)
        {
            return Create(commandData, PfVHost.Slab, PfVType.Slit);
        }

        /// <summary>
        /// Slave openings in the walls for every duct, pipe, cable tray and conduit of the document.
        /// </summary>
        public Result CreateSlavePfVWallAutomatic(ExternalCommandData commandData, ref string message, ref Result res)
        {
            // A false answer ends the command with Failed before any element is collected.
            if (!GlobalSettingsPfV.Instance.Proceed())
            {
                return Result.Failed;
            }
            Document doc = commandData.Application.ActiveUIDocument.Document;
            // All elements of class MEPCurve in the active document, with no selection prompt and
            // nothing taken from links.
            IList<Element> mep = new FilteredElementCollector(doc).OfClass(typeof(MEPCurve)).ToElements();
            PlaceCutouts(doc, mep, PfVHost.Wall, PfVType.Slave);
            return Result.Succeeded;
        }

        /// <summary>
        /// Writes the tag parameters of the placed PfVs: the height above their level (PfVBaseOffset) and above the
        /// label level (OffsetFromBaseLevel), in feet.
        /// </summary>
        public void CalculateWallPfVParams(ExternalCommandData commandData, ref string message, ref Result res)
        {
            GlobalSettingsPfV settings = GlobalSettingsPfV.Instance;
            Document doc = commandData.Application.ActiveUIDocument.Document;
            // The family type ids from the settings mark which family instances count as PfVs;
            // duplicate ids collapse in the set.
            HashSet<int> types = new HashSet<int> { settings.WallRoundCutoutFamilyTypeId, settings.WallRectangularCutoutFamilyTypeId, settings.SlabRoundCutoutFamilyTypeId, settings.SlabRectangularCutoutFamilyTypeId, settings.SlitWandFamilyTypeId, settings.SlitBodenFamilyTypeId, settings.SlitDeckenFamilyTypeId };
            using (Transaction t = new Transaction(doc, "PfV parameters"))
            {
                t.Start();
                foreach (FamilyInstance fi in new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(f => types.Contains(f.Symbol.Id.IntegerValue)))
                {
                    // For example, Z 12.5 ft on a level at project elevation 10 ft gives
                    // PfVBaseOffset 2.5, and a label level at 9 ft gives OffsetFromBaseLevel 3.5.
                    double z = (fi.Location as LocationPoint).Point.Z;
                    // An instance whose level id does not lead to a Level gets no base offset;
                    // without a label level, only the base offset is written.
                    if (doc.GetElement(fi.LevelId) is Level level)
                    {
                        SetParameter(fi, settings.PfVBaseOffset, z - level.ProjectElevation);
                    }
                    if (settings.LevelLowerLabel != null)
                    {
                        SetParameter(fi, settings.OffsetFromBaseLevel, z - settings.LevelLowerLabel.ProjectElevation);
                    }
                }
                t.Commit();
            }
            // The outcome goes back through the ref parameter, because the method returns nothing.
            res = Result.Succeeded;
        }

        private Result Create(ExternalCommandData commandData, PfVHost host, PfVType type)
        {
            if (!GlobalSettingsPfV.Instance.Proceed())
            {
                return Result.Failed;
            }
            PlaceCutouts(commandData.Application.ActiveUIDocument, host, type);
            return Result.Succeeded;
        }

        /// <summary>
        /// Picks the MEP elements (in the links when the settings say they are linked) and places their openings.
        /// </summary>
        public IList<FamilyInstance> PlaceCutouts(UIDocument uidoc, PfVHost host, PfVType type)
        {
            Document doc = uidoc.Document;
            Intersection intersection = new Intersection().SetCutoutInformation(type, host);
            // WorkonLinks decides whether the pick targets elements inside linked models or in the
            // host document; cancelling PickObjects throws.
            IList<Reference> references = uidoc.Selection.PickObjects(intersection.MEPTools.WorkonLinks ? ObjectType.LinkedElement : ObjectType.Element, "Select MEP elements");
            List<Element> mep = new List<Element>();
            intersection.MEPTools.SetMEPElements(uidoc.Application, doc, intersection, references, mep);
            return PlaceCutouts(doc, mep, host, type);
        }

        /// <summary>
        /// For each wall or slab the elements cross: one opening around them (master) or one for each (slave, slit).
        /// </summary>
        public IList<FamilyInstance> PlaceCutouts(Document doc, IList<Element> mepElements, PfVHost host, PfVType type)
        {
            // Every wall or floor instance is a candidate host, so the work grows with the number
            // of hosts times the number of MEP elements.
            IList<Element> hosts = new FilteredElementCollector(doc).OfCategory(host == PfVHost.Wall ? BuiltInCategory.OST_Walls : BuiltInCategory.OST_Floors).WhereElementIsNotElementType().ToElements();
            List<FamilyInstance> placed = new List<FamilyInstance>();
            using (Transaction t = new Transaction(doc, "PfV"))
            {
                t.Start();
                foreach (Element hostElement in hosts)
                {
                    // ElementIntersectsElementFilter tests geometric intersection with the host; a
                    // new filter is built for each MEP element tested.
                    List<Element> crossing = mepElements.Where(m => new ElementIntersectsElementFilter(hostElement).PassesFilter(m)).ToList();
                    // Master puts all crossing elements of a host in one group, giving at most one
                    // opening per host; slave and slit give one group per element. For example,
                    // three pipes through one wall give one master opening or three slave
                    // openings.
                    IEnumerable<List<Element>> groups = type == PfVType.Master ? new[] { crossing } : crossing.Select(m => new List<Element> { m });
                    // Drops the empty master group of a host that nothing crosses.
                    foreach (List<Element> group in groups.Where(g => g.Count > 0))
                    {
                        FamilyInstance fi = Place(doc, hostElement, group, host, type);
                        // Place returns null when the family type is missing, so an unset type
                        // only lowers the logged count.
                        if (fi != null)
                        {
                            placed.Add(fi);
                        }
                    }
                }
                // All openings of the run commit together; an exception before this point leaves
                // the transaction uncommitted, and it rolls back on Dispose.
                t.Commit();
            }
            log.Log($"{placed.Count} PfV placed.", LogEventLevel.Information);
            return placed;
        }

        private FamilyInstance Place(Document doc, Element hostElement, List<Element> elements, PfVHost host, PfVType type)
        {
            GlobalSettingsPfV settings = GlobalSettingsPfV.Instance;
            // A new Intersection for each opening, loaded with only this group's elements.
            Intersection intersection = new Intersection().SetCutoutInformation(type, host);
            intersection.MEPTools.MepElements.AddRange(elements);

            // The part of the elements inside the host.
            BoundingBoxXYZ hb = hostElement.get_BoundingBox(null);
            // Each element box is clipped to the host box axis by axis. For example, a pipe box
            // with X from 0 to 20 through a wall box with X from 9 to 10 keeps X from 9 to 10, the
            // part inside the wall.
            List<BoundingBoxXYZ> boxes = elements.Select(e => e.get_BoundingBox(null)).Select(b => new BoundingBoxXYZ
            {
                Min = new XYZ(System.Math.Max(b.Min.X, hb.Min.X), System.Math.Max(b.Min.Y, hb.Min.Y), System.Math.Max(b.Min.Z, hb.Min.Z)),
                Max = new XYZ(System.Math.Min(b.Max.X, hb.Max.X), System.Math.Min(b.Max.Y, hb.Max.Y), System.Math.Min(b.Max.Z, hb.Max.Z))
            }).ToList();
            // The combined box of the group; its centre is the master insertion point and gives
            // the height on walls.
            BoundingBoxXYZ box = intersection.SetMasterBounds(doc, boxes);
            intersection.tempBbox = box;
            XYZ centre = (box.Min + box.Max) / 2;

            XYZ point;
            Level level;
            double depth;
            if (host == PfVHost.Wall)
            {
                // The wall geometry is loaded into the Intersection before the insertion point and
                // the thickness are read from it.
                intersection.WallTools.CreateWallPoints(hostElement);
                XYZ onWall = type == PfVType.Master ? centre : intersection.GetInsertionPoint();
                // X and Y come from the chosen point, while Z always comes from the clipped box
                // centre, so the opening sits at the height of the elements.
                point = new XYZ(onWall.X, onWall.Y, centre.Z);
                level = settings.LevelLowerWall;
                depth = intersection.GetThickness();
            }
            else
            {
                XYZ onSlab = type == PfVType.Master ? centre : intersection.GetInsertionPoint(doc, intersection, null);
                // On slabs, the point is set at the elevation of LevelLowerSlab, and the depth is
                // the vertical extent of the host box.
                point = new XYZ(onSlab.X, onSlab.Y, settings.LevelLowerSlab.ProjectElevation);
                level = settings.LevelLowerSlab;
                depth = hb.Max.Z - hb.Min.Z;
            }

            // The same addon goes on width and height; for example, a 0.5 ft element with an addon
            // of 0.1 gives a width of 0.6.
            double addon = Intersection.GetAddonLength(settings.CurrentOffset, false);
            double width = intersection.GetWidth() + addon;
            double height = intersection.GetHeight() + addon;
            // Only slave openings can be round, judged from the single element of their group.
            bool round = type == PfVType.Slave && intersection.MEPTools.IsRound(elements[0]);

            int typeId;
            if (type == PfVType.Slit)
            {
                // Slits use one type per host, whatever the shape.
                typeId = host == PfVHost.Wall ? settings.SlitWandFamilyTypeId : settings.SlitBodenFamilyTypeId;
            }
            else if (host == PfVHost.Wall)
            {
                typeId = round ? settings.WallRoundCutoutFamilyTypeId : settings.WallRectangularCutoutFamilyTypeId;
            }
            else
            {
                typeId = round ? settings.SlabRoundCutoutFamilyTypeId : settings.SlabRectangularCutoutFamilyTypeId;
            }
            // The settings hold plain integer ids, so an unset or stale id yields no FamilySymbol.
            FamilySymbol symbol = doc.GetElement(new ElementId(typeId)) as FamilySymbol;
            if (symbol == null)
            {
                log.Log($"PfV family type {typeId} not found: set it in the PfV settings.", LogEventLevel.Error);
                return null;
            }
            // A symbol must be active before an instance of it is created; this runs inside the
            // already open transaction.
            if (!symbol.IsActive)
            {
                symbol.Activate();
            }

            FamilyInstance fi = doc.Create.NewFamilyInstance(point, symbol, hostElement, level, StructuralType.NonStructural);
            // Round openings get only a diameter, taken from the computed width.
            if (round)
            {
                SetParameter(fi, settings.PfVDiameter, width);
            }
            else
            {
                SetParameter(fi, settings.PfVWidth, width);
                SetParameter(fi, settings.PfVHeight, height);
            }
            SetParameter(fi, settings.PfVDepth, depth);
            return fi;
        }

        private static void SetParameter(Element element, string name, double value)
        {
            // Empty names and missing or read-only parameters are skipped without notice, so a
            // family lacking one still places; values are in internal units (feet).
            Parameter para = string.IsNullOrEmpty(name) ? null : element.LookupParameter(name);
            if (para != null && !para.IsReadOnly)
            {
                para.Set(value);
            }
        }
    }
}
