/*
 * Collects MEP elements from the host model or from linked models, and derives geometry from them:
 * ducts, pipes, conduits, cable trays, fabrication parts and MEP family instances. That geometry
 * is a connector baseline, a cross-section width and height including insulation, an orientation
 * vector, and lines across a solid's upward-facing face. SetMEPElements and SetMEPElementsAuto
 * fill both a caller's list and MepElements. IsSingleCutOut, GetMidpointOfTheElements and
 * GetSystemFromSlaves then read that shared list. GetBaseLineForMEPElement rewrites Connectors,
 * CurrentConnector and OrderedConnectors on each call, so those hold state from the last element
 * it processed. Pipe and duct checks also accept their insulation elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;


using g3;
using static JalriTix.Cad.Rme.Utils.UtilRvt;

namespace JalriTix.Cad.Rme.AEC {

    internal class MepTools {

        private WallTools m_WallTools = null;
        /// <summary>
        /// Written by GetCrossSizeDimensions only when a single element is collected, in Revit's
        /// internal length units.
        /// </summary>
        public double MepWidth { get; set; }

        public double MepHeight { get; set; }

        /// <summary>
        /// Last connector enumerated by GetBaseLineForMEPElement; overwritten on every call.
        /// </summary>
        public Connector CurrentConnector { get; set; }

        /// <summary>
        /// All connectors of the last element passed to GetBaseLineForMEPElement, whatever their
        /// domain.
        /// </summary>
        public List<Connector> Connectors { get; set; }

        /// <summary>
        /// Lower connector by Z first. It is rebuilt only for non-family-instance elements with
        /// exactly two connectors, so otherwise it keeps the pair from an earlier element.
        /// </summary>
        public List<Connector> OrderedConnectors { get; set; }

        /// <summary>
        /// Set by AddLinkedMepElements to the document of the last linked element handled; stays
        /// null when only host elements are collected.
        /// </summary>
        public Autodesk.Revit.DB.Document LinkedDocument;

        private List<Element> m_MepElements = null;

        /// <summary>
        /// Appends the value string of that parameter, plus "//", for each element in MepElements
        /// that has it; elements without it are skipped, and an empty list gives "". E.g. two
        /// elements with systems A and B give "A//B//".
        /// </summary>
        public string GetSystemFromSlaves() {
            String rText = "";
            foreach (Element item in this.MepElements) {
                Parameter para = item.LookupParameter("System(Pset_ProvisionForVoid)");
                if (para != null) {
                    rText = rText + para.AsValueString() + "//";
                }
            }
            return rText;
        }

        internal List<Element> MepElements {
            get { return m_MepElements; }
            set { m_MepElements = value; }
        }

        private Dictionary<ElementId, InsulationLiningBase> m_insulationCache;

        /// <summary>
        /// When true, SetMEPElements treats each reference as pointing into a linked model rather
        /// than the host document.
        /// </summary>
        private bool workonLinks = false;

        public bool WorkonLinks {
            get { return workonLinks; }
            set { workonLinks = value; }
        }

        /// <summary>
        /// MepElements starts as an empty list so the Set methods can add to it directly.
        /// </summary>
        public MepTools(WallTools wt) {
            this.m_MepElements = new List<Element>();
            this.m_WallTools = wt;
        }

        /// <summary>
        /// Uses the first end of the connector baseline. The call rewrites the connector
        /// properties, and a null baseline (no usable connectors) makes this throw.
        /// </summary>
        internal XYZ GetOriginPoint(Element el) {
            return this.GetBaseLineForMEPElement(el).GetEndPoint(0);
        }

        /// <summary>
        /// Each element's origin is flattened to XY before GeoLib computes the midpoint, and the
        /// result sits at Z = 0, so elevations are dropped.
        /// </summary>
        internal XYZ GetMidpointOfTheElements() {
            List<JalriTix.Mathematics.GeoLib.Point2D> points = new List<JalriTix.Mathematics.GeoLib.Point2D>();
            foreach (Element item in m_MepElements) {
                XYZ xyz = this.GetOriginPoint(item);
                points.Add(new JalriTix.Mathematics.GeoLib.Point2D(xyz.X, xyz.Y));
            }

            JalriTix.Mathematics.GeoLib.Point2D median = JalriTix.Mathematics.GeoLib.Point2D.GetMidpoint(points);
            return new XYZ(median.X, median.Y, 0);
        }

        /// <summary>
        /// Returns a line between piping/HVAC connector origins, or null when there is no connector
        /// manager, fewer than two such connectors, or a family instance with more than two.
        /// </summary>
        internal Line GetBaseLineForMEPElement(Element el) {
            Line baseline = null;
            ConnectorManager m = null;

            // The category checks pick which typed ConnectorManager to read; family instances go
            // through their MEPModel instead.
            if (IsDuct(el) || IsPipe(el) || IsConduit(el) || IsCableTray(el) || IsFabricationPart(el)) {
                if (IsDuct(el)) {
                    Duct d = el as Duct;
                    m = d.ConnectorManager;
                } else if (IsPipe(el)) {
                    Pipe p = el as Pipe;
                    m = p.ConnectorManager;
                } else if (IsConduit(el)) {
                    Conduit c = el as Conduit;
                    m = c.ConnectorManager;
                } else if (IsCableTray(el)) {
                    CableTray c = el as CableTray;
                    m = c.ConnectorManager;
                } else if (IsFabricationPart(el)) {
                    FabricationPart p = el as FabricationPart;
                    m = p.ConnectorManager;
                }
            } else if (IsFamilyInstance(el)) {
                FamilyInstance f = el as FamilyInstance;
                m = f.MEPModel.ConnectorManager;
            }

            if (m != null) {
                List<XYZ> tempconnectorlist = new List<XYZ>();
                // Reset on each call so Connectors reflects only this element.
                this.Connectors = new List<Connector>();
                foreach (Connector c in m.Connectors) {
                    this.CurrentConnector = c;
                    this.Connectors.Add(c);
                    // Connectors of other domains are recorded in Connectors but add no point, so
                    // an element with only such connectors gets no baseline.
                    if (c.Domain == Domain.DomainPiping || c.Domain == Domain.DomainHvac) {
                        tempconnectorlist.Add(c.Origin);
                    }
                }

                // This count covers all connectors, not only the piping/HVAC ones; with equal Z
                // the enumeration order is kept.
                if (Connectors.Count == 2 && IsFamilyInstance(el) == false) {
                    this.OrderedConnectors = new List<Connector>();
                    if (Connectors[0].Origin.Z <= Connectors[1].Origin.Z) {
                        this.OrderedConnectors.Add(Connectors[0]);
                        this.OrderedConnectors.Add(Connectors[1]);
                    } else {
                        this.OrderedConnectors.Add(Connectors[1]);
                        this.OrderedConnectors.Add(Connectors[0]);
                    }
                }

                // With exactly two points the line runs from the first enumerated to the second,
                // so its direction follows connector order, not elevation.
                if (tempconnectorlist.Count == 2) {
                    baseline = Line.CreateBound(tempconnectorlist[0], tempconnectorlist[1]);
                } else if (tempconnectorlist.Count > 2 && IsFamilyInstance(el) == false) {
                    int idx0 = 0;
                    int idx1 = 0;
                    double dist = 0;
                    for (int i = 0; i < tempconnectorlist.Count; i++) {
                        for (int j = 0; j < tempconnectorlist.Count; j++) {
                            if (j != i) {
                                double d = tempconnectorlist[i].DistanceTo(tempconnectorlist[j]);
                                if (d < 0) { d = d * -1; }
                                // Strict comparison keeps the first pair reached on ties, which is
                                // the one with the smaller i.
                                if (d > dist) {
                                    dist = d;
                                    idx0 = i;
                                    idx1 = j;
                                }
                            }
                        }
                    }
                    baseline = Line.CreateBound(tempconnectorlist[idx0], tempconnectorlist[idx1]);
                }
            }
            return baseline;
        }

        /// <summary>
        /// True only when X and Y have opposite signs, i.e. the vector points into the second or
        /// fourth XY quadrant. E.g. (-1,1) is true, while (1,1) and (0,1) are false.
        /// </summary>
        internal Boolean IsThroughTheYAxis(XYZ basisY) {
            if (basisY.X < 0 && basisY.Y > 0) {
                return (true);
            }
            if (basisY.X > 0 && basisY.Y < 0) {
                return (true);
            }
            return false;
        }

        internal bool IsFamilyInstance(Element e) {
            if (e is FamilyInstance FaInstance) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// PipeInsulation also counts, which is why GetCrossSizeDimensions resolves insulation to
        /// its host before reading sizes.
        /// </summary>
        internal bool IsPipe(Element e) {
            if (e is Pipe || e is PipeInsulation) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// DuctInsulation also counts here, as with pipes.
        /// </summary>
        internal bool IsDuct(Element e) {
            if (e is Duct || e is DuctInsulation) {
                return true;
            }
            return false;
        }

        internal bool IsConduit(Element e) {
            if (e is Conduit) {
                return true;
            }
            return false;
        }

        internal bool IsCableTray(Element e) {
            if (e is CableTray) {
                return true;
            }
            return false;
        }

        internal bool IsFabricationPart(Element e) {
            if (e is FabricationPart) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Pipes, conduits and pipe insulation count as round without checking connectors. A Duct
        /// is round if any connector is round. DuctInsulation passes IsDuct but is not a Duct, so
        /// it returns false. A family instance is round if any connector is round.
        /// </summary>
        internal bool IsRound(Element e) {
            if (IsConduit(e) || IsDuct(e) || IsPipe(e)) {
                if (IsDuct(e)) {
                    Duct duct = e as Duct;
                    if (duct != null) {
                        foreach (Connector connector in duct.ConnectorManager.Connectors)
                            if (connector.Shape == ConnectorProfileType.Round) {
                                return true;
                            }
                    }
                    return false;
                } else { return true; }
            }

            if (IsFamilyInstance(e)) {
                FamilyInstance fam = e as FamilyInstance;
                foreach (Connector conn in fam.MEPModel.ConnectorManager.Connectors) {
                    if (conn.Shape == ConnectorProfileType.Round) {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Cable trays always count; ducts and family instances count if any connector is
        /// rectangular or oval. So a transition with one round and one rectangular connector is
        /// both round and rectangular here.
        /// </summary>
        internal bool IsRectangularOrOval(Element e) {
            if (IsDuct(e) || IsCableTray(e)) {
                if (IsDuct(e)) {
                    Duct duct = e as Duct;
                    if (duct != null) {
                        foreach (Connector connector in duct.ConnectorManager.Connectors)
                            if (connector.Shape == ConnectorProfileType.Rectangular || connector.Shape == ConnectorProfileType.Oval) {
                                return true;
                            }
                    }
                    return false;
                } else { return true; }
            }

            if (IsFamilyInstance(e)) {
                FamilyInstance fam = e as FamilyInstance;
                foreach (Connector conn in fam.MEPModel.ConnectorManager.Connectors) {
                    if (conn.Shape == ConnectorProfileType.Rectangular || conn.Shape == ConnectorProfileType.Oval) {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// The size calculation in GetCrossSizeDimensions runs only when exactly one element is
        /// collected.
        /// </summary>
        internal bool IsSingleCutOut() {
            if (this.m_MepElements.Count == 1) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Leaves width, height and the Mep properties untouched unless a single element is
        /// collected. Otherwise it writes the section size of e and copies it to MepWidth and
        /// MepHeight.
        /// </summary>
        internal void GetCrossSizeDimensions(Element e, ref double width, ref double height) {
            if (this.IsSingleCutOut() == true) {
                if (IsPipe(e)) {
                    Pipe pipe = null;

                    // Insulation is resolved to its host pipe so the diameter can be read; if that
                    // fails, width and height stay as passed in.
                    if (e is Pipe) {
                        pipe = e as Pipe;
                    } else if (e is PipeInsulation) {
                        pipe = this.GetElementForLiningBase(e) as Pipe;
                    }

                    if (pipe != null) {
                        // With a nonzero insulation thickness on the pipe, the addon comes from
                        // the pipe's insulation; otherwise it is looked up from e. E.g. diameter
                        // 0.5 with insulation 0.1 gives 0.7 each way.
                        if (pipe.get_Parameter(BuiltInParameter.RBS_PIPE_INSULATION_THICKNESS).AsDouble() != 0) {
                            width = pipe.Diameter + this.GetInsulationAddon(pipe);
                            height = pipe.Diameter + this.GetInsulationAddon(pipe);
                        } else {
                            width = pipe.Diameter + this.GetInsulationAddon(e);
                            height = pipe.Diameter + this.GetInsulationAddon(e);
                        }
                    }
                } else if (IsConduit(e)) {
                    // Conduit size is its bare diameter, with no insulation addon.
                    Conduit con = e as Conduit;
                    width = con.Diameter;
                    height = con.Diameter;
                } else if (IsCableTray(e)) {
                    CableTray tray = e as CableTray;
                    width = tray.Width;
                    height = tray.Height;
                } else if (IsDuct(e)) {
                    Duct duct = null;
                    if (e is Duct) {
                        duct = e as Duct;
                    } else if (e is DuctInsulation) {
                        duct = this.GetElementForLiningBase(e) as Duct;
                    }

                    // Round ducts use the diameter for both sides; others use width and height,
                    // each plus twice any insulation thickness found for e.
                    if (duct != null) {
                        if (this.IsRound(duct)) {
                            width = duct.Diameter + this.GetInsulationAddon(e);
                            height = duct.Diameter + this.GetInsulationAddon(e);
                        } else {
                            width = duct.Width + this.GetInsulationAddon(e);
                            height = duct.Height + this.GetInsulationAddon(e);
                        }
                    }
                } else if (IsFamilyInstance(e)) {
                    // Width and height start from the caller's values and only grow. Round
                    // connectors contribute their diameter, and non-round HVAC connectors their
                    // width and height. E.g. radius 0.25 and a 0.6×0.4 connector give 0.6×0.5.
                    FamilyInstance fam = e as FamilyInstance;
                    foreach (Connector conn in fam.MEPModel.ConnectorManager.Connectors) {
                        if (conn.Shape == ConnectorProfileType.Round) {
                            if ((conn.Radius * 2) > width) {
                                width = (conn.Radius * 2);
                            }
                            if ((conn.Radius * 2) > height) {
                                height = (conn.Radius * 2);
                            }
                        } else if (conn.Domain == Domain.DomainHvac) {
                            if (conn.Width > width) {
                                width = conn.Width;
                            }
                            if (conn.Height > height) {
                                height = conn.Height;
                            }
                        }
                    }

                    // Insulation is added once, after the largest connector size is found.
                    width = width + this.GetInsulationAddon(e);
                    height = height + this.GetInsulationAddon(e);
                }
                this.MepWidth = width;
                this.MepHeight = height;
            }
        }

        /// <summary>
        /// A null or empty reference insulation type string means not insulated.
        /// </summary>
        internal Boolean IsInsulated(Element mepElement) {
            string handle = mepElement.get_Parameter(BuiltInParameter.RBS_REFERENCE_INSULATION_TYPE).AsString();
            if (string.IsNullOrEmpty(handle)) {
                return false;
            } else {
                return true;
            }
        }

        /// <summary>
        /// Each reference either goes to the linked-model lookup or is added from the host to both
        /// lists. The flag and list used belong to intersection.MEPTools, not necessarily this
        /// instance. The host branch adds a repeated reference twice.
        /// </summary>
        internal void SetMEPElements(UIApplication uiapp, Document doc, Intersection intersection, IList<Reference> references, IList<Element> mepelements) {
            foreach (Reference item in references) {
                if (intersection.MEPTools.WorkonLinks) {
                    intersection.MEPTools.FillLinkedMepElements(uiapp, mepelements, item, intersection);
                } else {
                    mepelements.Add(doc.GetElement(item));
                    intersection.MEPTools.MepElements.Add(doc.GetElement(item));
                }
            }
        }

        /// <summary>
        /// Adds one element to both lists, with no duplicate check.
        /// </summary>
        internal void SetMEPElementsAuto(UIApplication uiapp, Document doc, Intersection intersection, Element elem, IList<Element> mepelements) {
            mepelements.Add(elem);
            intersection.MEPTools.MepElements.Add(elem);
        }

        /// <summary>
        /// A reference to a link instance resolves to the element in the matching open document. A
        /// document matches when its file name equals both the link name cut after ".rvt" and a
        /// RevitLinkType's name. Other references, or names without ".rvt", are ignored.
        /// </summary>
        private void FillLinkedMepElements(UIApplication uiapp, IList<Element> mepelements, Reference refitem, Intersection intersection) {
            Document doc = uiapp.ActiveUIDocument.Document;

            FilteredElementCollector collector = new FilteredElementCollector(doc)
                .OfCategory(BuiltInCategory.OST_RvtLinks)
                .OfClass(typeof(RevitLinkType));

            IList<Element> revitLinkList = collector.ToElements();

            RevitLinkInstance linkInstanceElement = doc.GetElement(refitem) as RevitLinkInstance;
            if (linkInstanceElement == null) {
                return;
            }

            string name = linkInstanceElement.Name;
            string fileXt = ".rvt";

            if (!name.Contains(fileXt)) { return; }
            // Keeps the name up to and including the first ".rvt"; e.g. "A.rvt : 1" becomes
            // "A.rvt".
            string sName = name.Substring(0, name.IndexOf(fileXt) + fileXt.Length);

            foreach (Element z in revitLinkList) {
                RevitLinkType revitLink = z as RevitLinkType;

                foreach (Document d in uiapp.Application.Documents) {
                    string str2 = System.IO.Path.GetFileName(d.PathName);
                    string str3 = ".ifc.RVT";
                    // For a path ending in "B.ifc.RVT" the comparison uses "B.ifc".
                    if (str2.Contains(str3)) {
                        str2 = System.IO.Path.GetFileNameWithoutExtension(d.PathName);
                    }
                    bool equalA = str2.Equals(revitLink.Name);
                    bool equalB = str2.Equals(sName);
                    // Both names must agree, so a link type only contributes when it carries the
                    // same name as this instance's file.
                    if (equalA && equalB) {
                        Element mepElement = d.GetElement(refitem.LinkedElementId);
                        if (mepElement != null) {
                            Element cutElement = mepElement;
                            // Only MEP curves, insulation and family instances are taken. The
                            // break stops the document scan for this link type, and the duplicate
                            // check in AddLinkedMepElements covers later link types.
                            if (cutElement is Duct || cutElement is Pipe || cutElement is CableTray || cutElement is Conduit || cutElement is InsulationLiningBase || cutElement is FamilyInstance) {
                                AddLinkedMepElements(mepelements, intersection, d, cutElement);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// LinkedDocument is updated even when the element is already present; duplicates are
        /// detected by integer id within mepelements.
        /// </summary>
        private void AddLinkedMepElements(IList<Element> mepelements, Intersection intersection, Document linkedDoc, Element el) {
            intersection.MEPTools.LinkedDocument = linkedDoc;

            if (!mepelements.Any(x => x.Id.IntegerValue.Equals(el.Id.IntegerValue))) {
                mepelements.Add(el);
                this.MepElements.Add(el);
            }
        }

        /// <summary>
        /// Any exception, including one from e not being insulation or lining, yields null instead
        /// of a host element.
        /// </summary>
        private Element GetElementForLiningBase(Element e) {
            Element el = null;
            InsulationLiningBase insb = e as InsulationLiningBase;
            try {
                el = e.Document.GetElement(insb.HostElementId);
            } catch (Exception) { }

            return el;
        }

        /// <summary>
        /// Twice the thickness, for insulation on both sides of the section, or 0 without
        /// insulation; e.g. thickness 0.08 gives 0.16.
        /// </summary>
        private double GetInsulationAddon(Element e) {
            double insulationWidth = 0;

            InsulationLiningBase lb = this.GetInsulationBase(e) as InsulationLiningBase;
            if (lb != null) {
                insulationWidth = lb.Thickness;
            }
            return insulationWidth * 2;
        }

        /// <summary>
        /// Only the first insulation id is used; null when the element has none.
        /// </summary>
        internal Element GetInsulationBase(Element mepElement) {
            ElementId id = Autodesk.Revit.DB.InsulationLiningBase.GetInsulationIds(mepElement.Document, mepElement.Id).FirstOrDefault();
            if (id != null) {
                return mepElement.Document.GetElement(id);
            }
            return null;
        }

        /// <summary>
        /// Keeps a planar face with a +Z normal; if several qualify, the last enumerated wins, and
        /// none gives null.
        /// </summary>
        public static PlanarFace GetTopFace(Solid solid) {
            PlanarFace planarFace = null;
            foreach (object item in solid.Faces) {
                Face face = item as Face;
                PlanarFace pf = face as PlanarFace;
                if (pf != null && pf.FaceNormal.IsAlmostEqualTo(new XYZ(0, 0, 1))) {
                    planarFace = pf;
                }
            }
            return planarFace;
        }

        /// <summary>
        /// Centre of the top face's UV bounding box, mapped back to model coordinates; it throws if
        /// the solid has no upward-facing planar face.
        /// </summary>
        public XYZ GetElementOrigin(Element element) {
            Solid solidMep = GetSolidFromElement(element);
            PlanarFace topFaceMep = GetTopFace(solidMep);

            BoundingBoxUV bbounding = topFaceMep.GetBoundingBox();
            UV centerPoint = (bbounding.Max + bbounding.Min) / 2;

            return topFaceMep.Evaluate(centerPoint);
        }

        /// <summary>
        /// Local X direction: transform BasisX for fabrication parts and family instances, the X
        /// axis of connector 0 for pipes and ducts, and the zero vector otherwise.
        /// </summary>
        public Vector3d GetElementXVector(Element el) {
            if (IsFabricationPart(el)) {
                FabricationPart elfab = el as FabricationPart;
                XYZ bc = elfab.GetTransform().BasisX;
                return new Vector3d(bc.X, bc.Y, bc.Z);
            } else if (IsFamilyInstance(el)) {
                FamilyInstance famInst = el as FamilyInstance;
                XYZ bc = famInst.GetTransform().BasisX;
                return new Vector3d(bc.X, bc.Y, bc.Z);
            } else if (IsPipe(el) || IsDuct(el)) {
                MEPCurve mepcurve = el as MEPCurve;
                XYZ bc = mepcurve.ConnectorManager.Lookup(0).CoordinateSystem.BasisX;
                return new Vector3d(bc.X, bc.Y, bc.Z);
            } else {
                return new Vector3d(0, 0, 0);
            }
        }

        /// <summary>
        /// Negates X when Y is negative and X is nonzero; Y and Z are kept. E.g. (-1,-2,0) becomes
        /// (1,-2,0), (3,-1,0) becomes (-3,-1,0), and (0,-1,0) is unchanged.
        /// </summary>
        public Vector3d SignConversion(Vector3d vector3D) {
            if (vector3D.x < 0 & vector3D.y < 0) {
                return new Vector3d(-vector3D.x, vector3D.y, vector3D.z);
            }
            if (vector3D.x > 0 & vector3D.y < 0) {
                return new Vector3d(-vector3D.x, vector3D.y, vector3D.z);
            } else {
                return new Vector3d(vector3D.x, vector3D.y, vector3D.z);
            }
        }

        /// <summary>
        /// Joins the midpoints of edges 1 and 3 of the top face's first edge loop at mep.Z. On a
        /// rectangular face these are opposite sides, so the line crosses the centre. The loop
        /// needs at least four edges.
        /// </summary>
        public Line CreateDummyLine(Element element, XYZ mep) {
            Solid solidMep = GetSolidFromElement(element);
            PlanarFace topFaceMep = GetTopFace(solidMep);
            EdgeArray foundationEdgeArray = topFaceMep.EdgeLoops[0];
            //цепь кривых определяющих размер коробки
            Curve foundationCurve2 = foundationEdgeArray[1].AsCurve();
            XYZ foundationLinePointP = foundationCurve2.GetEndPoint(0);
            XYZ foundationLinePointP1 = foundationCurve2.GetEndPoint(1);
            // E.g. an edge from (0,0) to (0,2) gives the midpoint (0,1).
            XYZ foundationMinXCurveMidPoint = (foundationLinePointP + foundationLinePointP1) / 2;

            Curve foundationCurve3 = foundationEdgeArray[3].AsCurve();
            XYZ foundationLinePointP11 = foundationCurve3.GetEndPoint(0);
            XYZ foundationLinePointP12 = foundationCurve3.GetEndPoint(1);
            XYZ foundationMaxXCurveMidPoint = (foundationLinePointP11 + foundationLinePointP12) / 2;
            //получаем координаты Z воздуховода
            XYZ adjPoint = new XYZ(foundationMinXCurveMidPoint.X, foundationMinXCurveMidPoint.Y, mep.Z);
            XYZ adjPoint2 = new XYZ(foundationMaxXCurveMidPoint.X, foundationMaxXCurveMidPoint.Y, mep.Z);

            return Line.CreateBound(adjPoint, adjPoint2);
        }

        /// <summary>
        /// Same edge-midpoint construction as CreateDummyLine, but the line lies at Z = 0 instead
        /// of the MEP elevation.
        /// </summary>
        public Line GetDummyBoxLocationLine(Element element, Document document) {
            Solid solidMep = GetSolidFromElement(element);
            PlanarFace topFaceMep = GetTopFace(solidMep);
            EdgeArray foundationEdgeArray = topFaceMep.EdgeLoops[0];

            //цепь кривых определяющих размер коробки
            Curve foundationCurve2 = foundationEdgeArray[1].AsCurve();
            XYZ foundationLinePointP = foundationCurve2.GetEndPoint(0);
            XYZ foundationLinePointP1 = foundationCurve2.GetEndPoint(1);
            XYZ foundationMinXCurveMidPoint = (foundationLinePointP + foundationLinePointP1) / 2;

            Curve foundationCurve3 = foundationEdgeArray[3].AsCurve();
            XYZ foundationLinePointP11 = foundationCurve3.GetEndPoint(0);
            XYZ foundationLinePointP12 = foundationCurve3.GetEndPoint(1);
            XYZ foundationMaxXCurveMidPoint = (foundationLinePointP11 + foundationLinePointP12) / 2;
            
            XYZ adjPoint = new XYZ(foundationMinXCurveMidPoint.X, foundationMinXCurveMidPoint.Y, 0);
            XYZ adjPoint2 = new XYZ(foundationMaxXCurveMidPoint.X, foundationMaxXCurveMidPoint.Y, 0);

            return Line.CreateBound(adjPoint, adjPoint2);
        }
    }
}
