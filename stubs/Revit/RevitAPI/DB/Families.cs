// Stand-in for Revit's families: families with their symbols (types), family instances placed at a point on a level,
// the family manager of a family document, levels, walls, materials, views, links and assemblies.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    public class Family : Element
    {
        internal Family() { }
        public ISet<ElementId> GetFamilySymbolIds() => new HashSet<ElementId>(Document.elements.Values.OfType<FamilySymbol>().Where(s => s.familyId == Id).Select(s => s.Id));
        public Category FamilyCategory { get => Category; set => Category = value; }
        /// <summary>
        /// These four are fixed values in this stub. Revit reports each one per family, for example
        /// true for IsInPlace on an in-place family.
        /// </summary>
        public bool IsEditable => true;
        public bool IsInPlace => false;
        public bool IsUserCreated => true;
        public bool IsOwnerFamily => false;
    }

    public class FamilySymbol : ElementType
    {
        internal FamilySymbol() { }
        internal ElementId familyId = ElementId.InvalidElementId;
        public Family Family => Document?.GetElement(familyId) as Family;
        /// <summary>
        /// New symbols start active in this stub. In Revit, a symbol that is loaded but not placed
        /// is usually inactive until Activate is called.
        /// </summary>
        public bool IsActive { get; internal set; } = true;
        public void Activate() { Document.CheckModifiable(); IsActive = true; }
        public override ElementType Duplicate(string name)
        {
            var copy = (FamilySymbol)base.Duplicate(name);
            copy.familyId = familyId;
            return copy;
        }
    }

    public partial class FamilyInstance : Instance
    {
        internal FamilyInstance() { }
        public FamilySymbol Symbol
        {
            get => Document?.GetElement(typeId) as FamilySymbol;
            set => ChangeTypeId(value.Id);
        }
        public Element Host => Document?.GetElement(hostId);
        public Element SuperComponent => Document?.GetElement(superId);
        internal ElementId superId = ElementId.InvalidElementId;
        public ICollection<ElementId> GetSubComponentIds() => Document.elements.Values.OfType<FamilyInstance>().Where(f => f.superId == Id).Select(f => f.Id).ToList();
        /// <summary>
        /// In this stub every instance gets a MechanicalFitting, whatever its category. Revit gives
        /// a model that fits the kind of instance.
        /// </summary>
        public MEPModel MEPModel => mepModel ?? (mepModel = new MechanicalFitting(this));
        internal MEPModel mepModel;
        public XYZ FacingOrientation { get; internal set; } = XYZ.BasisY;
        public XYZ HandOrientation { get; internal set; } = XYZ.BasisX;
        public bool FacingFlipped { get; internal set; }
        public bool HandFlipped { get; internal set; }
        /// <summary>
        /// Always false in this stub. Revit gives true for an instance that has been mirrored.
        /// </summary>
        public bool Mirrored => false;
        public StructuralType StructuralType { get; internal set; } = StructuralType.NonStructural;
        /// <summary>
        /// Room, get_Room and Space always give null in this stub. Revit gives the room or space
        /// the instance lies in.
        /// </summary>
        public Architecture.Room Room => null;
        public Architecture.Room get_Room(Phase phase) => null;
        public Mechanical.Space Space => null;
        /// <summary>
        /// Neither flip checks for an open transaction in this stub, though Revit needs one for
        /// these changes.
        /// </summary>
        public bool flipFacing() { FacingOrientation = -FacingOrientation; FacingFlipped = !FacingFlipped; return true; }
        public bool flipHand() { HandOrientation = -HandOrientation; HandFlipped = !HandFlipped; return true; }
        internal override void Initialize()
        {
            base.Initialize();
            AddBuiltIn(BuiltInParameter.FAMILY_LEVEL_PARAM, null, true);
        }
        internal override void Compute()
        {
            base.Compute();
            if (get_Parameter(BuiltInParameter.FAMILY_LEVEL_PARAM) is Parameter p) { p.value = LevelId; p.HasValue = true; }
        }
    }

    public class Instance : Element
    {
        internal Instance() { }
        public Transform GetTransform()
        {
            var t = Transform.CreateRotation(XYZ.BasisZ, (Location as LocationPoint)?.Rotation ?? 0);
            t.Origin = (Location as LocationPoint)?.Point ?? XYZ.Zero;
            return t;
        }
        /// <summary>
        /// Same as GetTransform in this stub. Revit's total transform also includes any internal
        /// transform of the family.
        /// </summary>
        public Transform GetTotalTransform() => GetTransform();
    }

    public class Phase : Element { internal Phase() { } }

    public class Level : Element
    {
        internal Level() { }
        public double Elevation { get => elevation; set { Document.CheckModifiable(); elevation = value; Document.Changed(this, null); } }
        internal double elevation;
        /// <summary>
        /// Same as Elevation in this stub. Revit measures ProjectElevation from the project origin,
        /// so the two can differ.
        /// </summary>
        public double ProjectElevation => elevation;
        public static Level Create(Document document, double elevation)
        {
            document.CheckModifiable();
            return (Level)document.AddElement(new Level { elevation = elevation, name = "Level " + (document.elements.Values.OfType<Level>().Count() + 1), Category = Category.GetCategory(document, BuiltInCategory.OST_Levels) });
        }
        internal override void Initialize() => AddBuiltIn(BuiltInParameter.LEVEL_ELEV, null, true);
        internal override void Compute()
        {
            base.Compute();
            if (get_Parameter(BuiltInParameter.LEVEL_ELEV) is Parameter p) { p.value = elevation; p.HasValue = true; }
        }
    }

    public class Material : Element
    {
        internal Material() { }
        public string MaterialClass { get; set; } = "";
        public string MaterialCategory { get; set; } = "";
        public static ElementId Create(Document document, string name)
        {
            document.CheckModifiable();
            return document.AddElement(new Material { name = name, Category = Category.GetCategory(document, BuiltInCategory.OST_Materials) }).Id;
        }
    }

    public class HostObject : Element
    {
        internal HostObject() { }
        public IList<ElementId> FindInserts(bool addRectOpenings, bool includeShadows, bool includeEmbeddedWalls, bool includeSharedEmbeddedInserts) =>
            Document.elements.Values.Where(e => e.hostId == Id).Select(e => e.Id).ToList();
    }

    public class HostObjAttributes : ElementType { internal HostObjAttributes() { } }

    public class WallType : HostObjAttributes
    {
        internal WallType() { }
        public double Width { get; internal set; } = 0.5;

        /// <summary>
        /// Always Basic in this stub. Revit gives Curtain or Stacked for those kinds of wall type.
        /// </summary>
        public WallKind Kind => WallKind.Basic;
        internal CompoundStructure structure;
        public CompoundStructure GetCompoundStructure() => structure ?? new CompoundStructure(new List<CompoundStructureLayer> { new CompoundStructureLayer(Width, MaterialFunctionAssignment.Structure, ElementId.InvalidElementId) });
        public void SetCompoundStructure(CompoundStructure structure)
        {
            Document.CheckModifiable();
            this.structure = structure;
            Width = structure.GetWidth();
            Document.Changed(this, null);
        }
    }

    public class Wall : HostObject
    {
        internal Wall() { }
        public WallType WallType { get => Document.GetElement(typeId) as WallType; set => ChangeTypeId(value.Id); }
        public double Width => WallType?.Width ?? 0;
        /// <summary>
        /// Flip does not change this in this stub. In Revit, the orientation of a flipped wall
        /// points the other way.
        /// </summary>
        public XYZ Orientation
        {
            get
            {
                var c = (Location as LocationCurve)?.Curve;
                if (c == null) return XYZ.BasisY;
                var d = (c.GetEndPoint(1) - c.GetEndPoint(0)).Normalize();
                return new XYZ(d.Y, -d.X, 0);
            }
        }
        public bool Flipped { get; internal set; }
        /// <summary>
        /// No open transaction is checked in this stub, though Revit needs one to flip a wall.
        /// </summary>
        public bool Flip() { Flipped = !Flipped; return true; }
        internal override double Radius => Width / 2;
        public static Wall Create(Document document, Curve curve, ElementId levelId, bool structural)
        {
            document.CheckModifiable();
            var type = document.elements.Values.OfType<WallType>().FirstOrDefault();
            return Create(document, curve, type?.Id ?? ElementId.InvalidElementId, levelId, 10, 0, false, structural);
        }
        /// <summary>
        /// The offset, flip and structural arguments are ignored in this stub, unlike Revit, which
        /// applies them to the new wall.
        /// </summary>
        public static Wall Create(Document document, Curve curve, ElementId wallTypeId, ElementId levelId, double height, double offset, bool flip, bool structural)
        {
            document.CheckModifiable();
            var w = new Wall { Category = Category.GetCategory(document, BuiltInCategory.OST_Walls), Location = new LocationCurve(curve), LevelId = levelId, typeId = wallTypeId };
            document.AddElement(w);
            w.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).value = height;
            return w;
        }
        internal override void Initialize()
        {
            base.Initialize();
            AddBuiltIn(BuiltInParameter.WALL_USER_HEIGHT_PARAM, 10.0);
            AddBuiltIn(BuiltInParameter.WALL_HEIGHT_TYPE, ElementId.InvalidElementId);
            AddBuiltIn(BuiltInParameter.WALL_BASE_CONSTRAINT, ElementId.InvalidElementId);
            AddBuiltIn(BuiltInParameter.CURVE_ELEM_LENGTH, 0.0, true);
        }
        internal override void Compute()
        {
            base.Compute();
            if (get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH) is Parameter p && Location is LocationCurve lc) { p.value = lc.Curve.Length; p.HasValue = true; }
            if (get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT) is Parameter b) { b.value = LevelId; b.HasValue = true; }
        }
        public override BoundingBoxXYZ get_BoundingBox(View view)
        {
            var b = base.get_BoundingBox(view);
            if (b != null && boxMin == null)
            {
                double h = get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM)?.AsDouble() ?? 0;
                double z = (Document.GetElement(LevelId) as Level)?.Elevation ?? b.Min.Z;
                b.Min = new XYZ(b.Min.X, b.Min.Y, z);
                b.Max = new XYZ(b.Max.X, b.Max.Y, z + h);
            }
            return b;
        }
    }

    public class FamilyManager
    {
        readonly Document doc;
        readonly List<FamilyParameter> parameters = new List<FamilyParameter>();
        readonly List<FamilyType> types = new List<FamilyType>();
        internal FamilyManager(Document doc) { this.doc = doc; types.Add(CurrentType = new FamilyType(doc.Title)); }
        public FamilyType CurrentType { get; set; }
        public FamilyTypeSet Types => new FamilyTypeSet(types);
        public FamilyParameterSet Parameters => new FamilyParameterSet(parameters);
        public IList<FamilyParameter> GetParameters() => parameters.ToList();
        public FamilyParameter get_Parameter(string name) => parameters.FirstOrDefault(p => p.Definition.Name == name);
        public FamilyParameter AddParameter(ExternalDefinition definition, BuiltInParameterGroup group, bool isInstance)
        {
            doc.CheckModifiable();
            var p = new FamilyParameter(new InternalDefinition { Name = definition.Name, ParameterType = definition.ParameterType, ParameterGroup = group }, isInstance, true, definition.GUID);
            parameters.Add(p);
            return p;
        }
        public FamilyParameter AddParameter(string name, BuiltInParameterGroup group, ParameterType type, bool isInstance)
        {
            doc.CheckModifiable();
            var p = new FamilyParameter(new InternalDefinition { Name = name, ParameterType = type, ParameterGroup = group }, isInstance, false, Guid.Empty);
            parameters.Add(p);
            return p;
        }
        /// <summary>
        /// A name that another type already uses is accepted in this stub. Revit refuses such a
        /// name.
        /// </summary>
        public FamilyType NewType(string typeName) { doc.CheckModifiable(); var t = new FamilyType(typeName); types.Add(t); return CurrentType = t; }
        public void Set(FamilyParameter parameter, double value) { doc.CheckModifiable(); CurrentType.values[parameter.Definition.Name] = value; }
        public void Set(FamilyParameter parameter, int value) { doc.CheckModifiable(); CurrentType.values[parameter.Definition.Name] = value; }
        public void Set(FamilyParameter parameter, string value) { doc.CheckModifiable(); CurrentType.values[parameter.Definition.Name] = value; }
        public void Set(FamilyParameter parameter, ElementId value) { doc.CheckModifiable(); CurrentType.values[parameter.Definition.Name] = value; }
        public void SetValueString(FamilyParameter parameter, string value)
        {
            doc.CheckModifiable();
            if (parameter.StorageType != StorageType.Double || !UnitFormatUtils.TryParse(doc.GetUnits(), parameter.Definition.UnitType, value, out double d))
                throw new Exceptions.ArgumentException("The value " + value + " cannot be read for " + parameter.Definition.Name + ".");
            CurrentType.values[parameter.Definition.Name] = d;
        }
        public void SetFormula(FamilyParameter parameter, string formula) { doc.CheckModifiable(); parameter.Formula = formula; }
        public void RemoveParameter(FamilyParameter parameter) { doc.CheckModifiable(); parameters.Remove(parameter); }
    }

    public class FamilyParameter
    {
        internal FamilyParameter(InternalDefinition definition, bool instance, bool shared, Guid guid) { Definition = definition; IsInstance = instance; IsShared = shared; GUID = guid; }
        public InternalDefinition Definition { get; }
        public bool IsInstance { get; }
        public bool IsShared { get; }
        public Guid GUID { get; }
        public StorageType StorageType => Definition.StorageType;
        public string Formula { get; internal set; }
        public ElementId Id => Definition.Id ?? ElementId.InvalidElementId;
    }

    public class FamilyParameterSet : IEnumerable<FamilyParameter>
    {
        readonly List<FamilyParameter> items;
        internal FamilyParameterSet(List<FamilyParameter> items) { this.items = items; }
        public int Size => items.Count;
        public IEnumerator<FamilyParameter> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class FamilyType
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
        internal FamilyType(string name) { Name = name; }
        public string Name { get; }
        public bool HasValue(FamilyParameter p) => values.ContainsKey(p.Definition.Name);
        public double? AsDouble(FamilyParameter p) => values.TryGetValue(p.Definition.Name, out var v) && v is double d ? d : (double?)null;
        public int? AsInteger(FamilyParameter p) => values.TryGetValue(p.Definition.Name, out var v) && v is int i ? i : (int?)null;
        public string AsString(FamilyParameter p) => values.TryGetValue(p.Definition.Name, out var v) ? v as string : null;
        public ElementId AsElementId(FamilyParameter p) => values.TryGetValue(p.Definition.Name, out var v) ? v as ElementId : null;
    }

    public class FamilyTypeSet : IEnumerable<FamilyType>
    {
        readonly List<FamilyType> items;
        internal FamilyTypeSet(List<FamilyType> items) { this.items = items; }
        public int Size => items.Count;
        public IEnumerator<FamilyType> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A family's lookup tables (CSV files imported into the family): rows of values by column.</summary>
    public class FamilySizeTableManager
    {
        /// <summary>
        /// Managers live in one static table keyed only by family id. The document argument is
        /// ignored, so two documents with the same family id share tables. Revit keeps size tables
        /// with the family in its own document.
        /// </summary>
        static readonly Dictionary<ElementId, FamilySizeTableManager> managers = new Dictionary<ElementId, FamilySizeTableManager>();
        internal readonly Dictionary<string, FamilySizeTable> tables = new Dictionary<string, FamilySizeTable>();
        FamilySizeTableManager() { }
        public static bool CreateFamilySizeTableManager(Document document, ElementId familyId)
        {
            if (managers.ContainsKey(familyId)) return false;
            managers[familyId] = new FamilySizeTableManager();
            return true;
        }
        public static FamilySizeTableManager GetFamilySizeTableManager(Document document, ElementId familyId) => managers.TryGetValue(familyId, out var m) ? m : null;
        public int NumberOfSizeTables => tables.Count;
        public IList<string> GetAllSizeTableNames() => tables.Keys.ToList();
        public FamilySizeTable GetSizeTable(string name) => tables.TryGetValue(name, out var t) ? t : null;
        public bool HasSizeTable(string name) => tables.ContainsKey(name);
        /// <summary>
        /// In this stub errorInfo is never filled, and the only case that gives false is a missing
        /// file.
        /// </summary>
        public bool ImportSizeTable(Document document, string filePath, FamilySizeTableErrorInfo errorInfo)
        {
            if (!System.IO.File.Exists(filePath)) return false;
            var rows = System.IO.File.ReadAllLines(filePath).Where(l => l.Trim().Length > 0).Select(l => l.Split(',', ';').Select(s => s.Trim()).ToList()).ToList();
            tables[System.IO.Path.GetFileNameWithoutExtension(filePath)] = new FamilySizeTable(rows);
            return true;
        }
        public bool ExportSizeTable(string name, string filePath)
        {
            if (!tables.TryGetValue(name, out var t)) return false;
            System.IO.File.WriteAllLines(filePath, t.rows.Select(r => string.Join(",", r)));
            return true;
        }
        public bool RemoveSizeTable(string name) => tables.Remove(name);
    }

    public class FamilySizeTableErrorInfo { public FamilySizeTableErrorType FamilySizeTableErrorType { get; } }
    public enum FamilySizeTableErrorType { Undefined }

    public class FamilySizeTable
    {
        internal readonly List<List<string>> rows;
        internal FamilySizeTable(List<List<string>> rows) { this.rows = rows; }
        public int NumberOfColumns => rows.Count == 0 ? 0 : rows[0].Count;
        public int NumberOfRows => rows.Count;
        public string AsValueString(int row, int column) => row < rows.Count && column < rows[row].Count ? rows[row][column] : "";
        public FamilySizeTableColumn GetColumnHeader(int index) => new FamilySizeTableColumn(rows[0][index]);
        public bool IsValidColumnIndex(int index) => index >= 0 && index < NumberOfColumns;
    }

    public class FamilySizeTableColumn
    {
        internal FamilySizeTableColumn(string header)
        {
            // A header names the column and its unit: name##type##unit.
            var parts = header.Split(new[] { "##" }, StringSplitOptions.None);
            Name = parts[0];
        }
        public string Name { get; }
    }

    public abstract class View : Element
    {
        internal View() { }
        public ViewType ViewType { get; internal set; } = ViewType.FloorPlan;
        public bool IsTemplate { get; internal set; }
        public bool IsAssemblyView => Document.GetElement(AssociatedAssemblyInstanceId) is AssemblyInstance;
        public ElementId AssociatedAssemblyInstanceId { get; internal set; } = ElementId.InvalidElementId;
        public int Scale { get; set; } = 100;
        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Medium;
        public DisplayStyle DisplayStyle { get; set; } = DisplayStyle.Wireframe;
        public XYZ ViewDirection { get; internal set; } = -XYZ.BasisZ;
        public XYZ UpDirection { get; internal set; } = XYZ.BasisY;
        public XYZ RightDirection { get; internal set; } = XYZ.BasisX;
        public XYZ Origin { get; internal set; } = XYZ.Zero;
        public BoundingBoxXYZ CropBox { get; set; } = new BoundingBoxXYZ();
        public bool CropBoxActive { get; set; }
        public bool CropBoxVisible { get; set; }
        public Level GenLevel => Document.GetElement(LevelId) as Level;
        public ElementId ViewTemplateId { get; set; } = ElementId.InvalidElementId;
        public bool CanBePrinted => true;
        /// <summary>
        /// No open transaction is checked in this stub. Revit needs one to hide or unhide elements.
        /// </summary>
        public void HideElements(ICollection<ElementId> ids) { foreach (var id in ids) hidden.Add(id); }
        public void UnhideElements(ICollection<ElementId> ids) { foreach (var id in ids) hidden.Remove(id); }
        internal readonly HashSet<ElementId> hidden = new HashSet<ElementId>();
        /// <summary>
        /// IsolateElementsTemporary, DisableTemporaryViewMode and SetCategoryHidden have empty
        /// bodies in this stub, so nothing changes. In Revit they change what the view shows.
        /// </summary>
        public void IsolateElementsTemporary(ICollection<ElementId> ids) { }
        public void DisableTemporaryViewMode(TemporaryViewMode mode) { }
        public void SetCategoryHidden(ElementId categoryId, bool hide) { }
        public bool AreGraphicsOverridesAllowed() => true;
    }

    public enum DisplayStyle { Undefined, Wireframe, HLR, Shading, ShadingWithEdges, Rendering, Realistic, FlatColors, RealisticWithEdges }

    public enum TemporaryViewMode { TemporaryHideIsolate, RevealHiddenElements }

    public class ViewPlan : View { internal ViewPlan() { } }
    public class ViewSection : View
    {
        internal ViewSection() { ViewType = ViewType.Section; }
        public static ViewSection CreateSection(Document document, ElementId viewFamilyTypeId, BoundingBoxXYZ sectionBox)
        {
            document.CheckModifiable();
            var v = new ViewSection { CropBox = sectionBox, name = "Section " + (document.elements.Values.OfType<ViewSection>().Count() + 1), Category = Category.GetCategory(document, BuiltInCategory.OST_Views) };
            v.Origin = sectionBox.Transform.Origin; v.ViewDirection = sectionBox.Transform.BasisZ; v.RightDirection = sectionBox.Transform.BasisX; v.UpDirection = sectionBox.Transform.BasisY;
            document.AddElement(v);
            return v;
        }
    }
    public class View3D : View
    {
        internal View3D() { ViewType = ViewType.ThreeD; }
        /// <summary>
        /// Always false in this stub. Revit gives true for a perspective view.
        /// </summary>
        public bool IsPerspective => false;
        /// <summary>
        /// The section box and the crop box are one field in this stub, so setting either one
        /// changes the other. In Revit they are separate.
        /// </summary>
        public BoundingBoxXYZ GetSectionBox() => CropBox;
        public void SetSectionBox(BoundingBoxXYZ box) => CropBox = box;
        public bool IsSectionBoxActive { get; set; }
        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId)
        {
            document.CheckModifiable();
            return (View3D)document.AddElement(new View3D { name = "{3D}", Category = Category.GetCategory(document, BuiltInCategory.OST_Views) });
        }
    }
    public class ViewSheet : View
    {
        internal ViewSheet() { ViewType = ViewType.DrawingSheet; }
        public string SheetNumber { get; set; } = "";
        /// <summary>
        /// This stub gives the same fixed outline for every sheet: 841 by 594 millimetres,
        /// converted to feet. The title block is not used, and Create ignores titleBlockTypeId.
        /// </summary>
        public BoundingBoxUV Outline => new BoundingBoxUV(new UV(0, 0), new UV(841 / 304.8, 594 / 304.8));
        public ISet<ElementId> GetAllPlacedViews() => new HashSet<ElementId>(Document.elements.Values.OfType<Viewport>().Where(v => v.SheetId == Id).Select(v => v.ViewId));
        public static ViewSheet Create(Document document, ElementId titleBlockTypeId)
        {
            document.CheckModifiable();
            return (ViewSheet)document.AddElement(new ViewSheet { name = "Sheet", Category = Category.GetCategory(document, BuiltInCategory.OST_Sheets) });
        }
    }
    public class ViewSchedule : View { internal ViewSchedule() { ViewType = ViewType.Schedule; } }
    public class ViewFamilyType : ElementType
    {
        internal ViewFamilyType() { }
        public ViewFamily ViewFamily { get; internal set; } = ViewFamily.Section;
    }
    public enum ViewFamily { Invalid, ThreeDimensional, FloorPlan, CeilingPlan, Section, Elevation, Detail, Schedule, Sheet }

    public class Viewport : Element
    {
        internal Viewport() { }
        public ElementId SheetId { get; internal set; } = ElementId.InvalidElementId;
        public ElementId ViewId { get; internal set; } = ElementId.InvalidElementId;
        public XYZ GetBoxCenter() => center;
        public void SetBoxCenter(XYZ p) => center = p;
        XYZ center = XYZ.Zero;
        /// <summary>
        /// In this stub any view can be placed, even one already on a sheet. Revit refuses to place
        /// a non-legend view that is already on a sheet.
        /// </summary>
        public static Viewport Create(Document document, ElementId viewSheetId, ElementId viewId, XYZ point)
        {
            document.CheckModifiable();
            return (Viewport)document.AddElement(new Viewport { SheetId = viewSheetId, ViewId = viewId, center = point });
        }
    }

    public class ScheduleSheetInstance : Element
    {
        internal ScheduleSheetInstance() { }
        public ElementId ScheduleId { get; internal set; } = ElementId.InvalidElementId;
        public static ScheduleSheetInstance Create(Document document, ElementId viewSheetId, ElementId scheduleId, XYZ origin)
        {
            document.CheckModifiable();
            var s = new ScheduleSheetInstance { ScheduleId = scheduleId, OwnerViewId = viewSheetId };
            return (ScheduleSheetInstance)document.AddElement(s);
        }
    }

    public class RevitLinkType : ElementType { internal RevitLinkType() { } }

    public class RevitLinkInstance : Instance
    {
        internal RevitLinkInstance() { }
        internal string path;
        Document linked;
        /// <summary>The linked document, read from the file the link names (the stand-in's text form).</summary>
        public Document GetLinkDocument()
        {
            if (linked == null && path != null && System.IO.File.Exists(path))
            {
                linked = DocumentFile.Read(Document.Application, path);
                linked.IsLinked = true;
            }
            return linked;
        }
    }

    public class AssemblyInstance : Element
    {
        internal AssemblyInstance() { }
        internal readonly List<ElementId> members = new List<ElementId>();
        public string AssemblyTypeName { get => name; set => name = value; }
        public ICollection<ElementId> GetMemberIds() => members.ToList();
        public void SetMemberIds(ICollection<ElementId> ids) { members.Clear(); members.AddRange(ids); foreach (var id in ids) if (Document.GetElement(id) is Element e) e.AssemblyInstanceId = Id; }
        public void AddMemberIds(ICollection<ElementId> ids) => SetMemberIds(members.Union(ids).ToList());
        /// <summary>
        /// Identity in this stub. Revit gives the assembly's own placement.
        /// </summary>
        public Transform GetTransform() => Transform.Identity;
        public bool AllowsAssemblyViewCreation() => members.Count > 0;
        public static AssemblyInstance Create(Document document, ICollection<ElementId> assemblyMemberIds, ElementId namingCategoryId)
        {
            document.CheckModifiable();
            var a = (AssemblyInstance)document.AddElement(new AssemblyInstance { Category = Category.GetCategory(document, BuiltInCategory.OST_Assemblies), name = "Assembly" });
            a.SetMemberIds(assemblyMemberIds);
            return a;
        }
        /// <summary>
        /// Always true in this stub, and AreElementsValidForAssembly accepts any non-empty set.
        /// Revit checks the naming category and the members.
        /// </summary>
        public static bool IsValidNamingCategory(Document document, ElementId namingCategoryId, ICollection<ElementId> assemblyMemberIds) => true;
        public static bool AreElementsValidForAssembly(Document document, ICollection<ElementId> assemblyMemberIds, ElementId assemblyInstanceId) => assemblyMemberIds.Count > 0;
        public override BoundingBoxXYZ get_BoundingBox(View view)
        {
            var boxes = members.Select(id => Document.GetElement(id)?.get_BoundingBox(view)).Where(b => b != null).ToList();
            if (boxes.Count == 0) return null;
            return new BoundingBoxXYZ
            {
                Min = new XYZ(boxes.Min(b => b.Min.X), boxes.Min(b => b.Min.Y), boxes.Min(b => b.Min.Z)),
                Max = new XYZ(boxes.Max(b => b.Max.X), boxes.Max(b => b.Max.Y), boxes.Max(b => b.Max.Z))
            };
        }
    }

    public static class AssemblyViewUtils
    {
        /// <summary>
        /// In this stub the orientation only names the view and the title block is ignored. Each
        /// view's crop box is the assembly's bounding box. Revit orients detail views by the
        /// direction given.
        /// </summary>
        static View Create(Document document, ElementId assemblyInstanceId, View v, string name)
        {
            document.CheckModifiable();
            v.name = name;
            v.Category = Category.GetCategory(document, BuiltInCategory.OST_Views);
            v.OwnerViewId = ElementId.InvalidElementId;
            v.CropBox = document.GetElement(assemblyInstanceId)?.get_BoundingBox(null) ?? new BoundingBoxXYZ();
            v.AssociatedAssemblyInstanceId = assemblyInstanceId;
            document.AddElement(v);
            return v;
        }
        public static ViewSection CreateDetailSection(Document document, ElementId assemblyInstanceId, AssemblyDetailViewOrientation direction) =>
            (ViewSection)Create(document, assemblyInstanceId, new ViewSection(), "Detail " + direction);
        public static View3D Create3DOrthographic(Document document, ElementId assemblyInstanceId) =>
            (View3D)Create(document, assemblyInstanceId, new View3D(), "3D Ortho");
        public static ViewSheet CreateSheet(Document document, ElementId assemblyInstanceId, ElementId titleBlockId) =>
            (ViewSheet)Create(document, assemblyInstanceId, new ViewSheet(), "Assembly Sheet");
        public static ViewSchedule CreatePartList(Document document, ElementId assemblyInstanceId) =>
            (ViewSchedule)Create(document, assemblyInstanceId, new ViewSchedule(), "Part List");
        public static ViewSchedule CreateMaterialTakeoff(Document document, ElementId assemblyInstanceId) =>
            (ViewSchedule)Create(document, assemblyInstanceId, new ViewSchedule(), "Material Takeoff");
    }

    public enum AssemblyDetailViewOrientation { ElevationTop, ElevationBottom, ElevationLeft, ElevationRight, ElevationFront, ElevationBack, DetailSectionA, DetailSectionB, HorizontalDetail }
}
