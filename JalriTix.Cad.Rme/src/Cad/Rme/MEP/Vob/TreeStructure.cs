/*
 * Builds a serializable model of one MEP system from a tree of connected nodes, numbers its parts,
 * derives pipe lengths and writes results back to Revit parameters. Parse turns the root node into
 * a main run in the tree's flat list; each MEPElement places its first child node into its own run
 * and every further child into a new branch list. Parse must run first: CalcIndex then numbers
 * runs and the parts within them, CalcVOB adds neighbour-fitting distances to pipe lengths, and
 * WriteCalculatedParameters copies one of these results into the model. The tree and its nested
 * branches form the XML written by the serializer.
 */
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using System;
using JalriTix.Mathematics.Units;

namespace JalriTix.Cad.Rme.MEP.Vob {
    /// <summary>
    /// TOP Level Structure
    /// Systems - all members of a system must be in same list
    /// </summary>
    [XmlRoot(ElementName = "mepgraph", Namespace = "", IsNullable = false)]
    public class MEPElementTree {
        private string m_version;
        private string m_systemname;
        private int m_systemid;
        /// <summary>
        /// These strings start empty rather than null, so their attributes are always written; a
        /// null version or system name is left out of the XML by XmlSerializer.
        /// </summary>
        private string m_systemuid = "";
        private string m_systemtype = "";
        private bool m_iswellconnected;
        private bool m_hasbaseequipment;
        private int m_terminalscount;
        private double m_flow;
        private int m_categoryid;
        private string m_categoryname = "";
        /// <summary>
        /// Main run of the system, root first once Parse has reversed it; side branches hang off
        /// its elements through MySubElements.
        /// </summary>
        private List<MEPElement> _myMepelements;

        /// <summary>
        /// The field has no initializer, so the list is always created here, letting Parse and the
        /// calculation methods add to it without a null check.
        /// </summary>
        public MEPElementTree() {
            if (_myMepelements == null) {
                _myMepelements = new List<MEPElement>();
            }
        }

        [XmlAttribute("version")]
        public string MappingVersion {
            get { return m_version; }
            set { m_version = value; }
        }

        [XmlAttribute("systemname")]
        public string Systemname {
            get { return m_systemname; }
            set { m_systemname = value; }
        }

        [XmlAttribute("systemid")]
        public int SystemId {
            get { return m_systemid; }
            set { m_systemid = value; }
        }

        [XmlAttribute("systemuid")]
        public string SystemUniqueId {
            get { return m_systemuid; }
            set { m_systemuid = value; }
        }

        [XmlAttribute("systemtype")]
        public string Systemtype {
            get { return m_systemtype; }
            set { m_systemtype = value; }
        }

        [XmlAttribute("iswellconnected")]
        public bool Iswellconnected {
            get { return m_iswellconnected; }
            set { m_iswellconnected = value; }
        }

        [XmlAttribute("hasbaseequipment")]
        public bool Hasbaseequipment {
            get { return m_hasbaseequipment; }
            set { m_hasbaseequipment = value; }
        }

        [XmlAttribute("terminalscount")]
        public int Terminalscount {
            get { return m_terminalscount; }
            set { m_terminalscount = value; }
        }

        [XmlAttribute("flow")]
        public double Flow {
            get { return m_flow; }
            set { m_flow = value; }
        }

        [XmlAttribute("categoryid")]
        public int CategoryId {
            get { return m_categoryid; }
            set { m_categoryid = value; }
        }

        [XmlAttribute("categoryname")]
        public string CategoryName {
            get { return m_categoryname; }
            set { m_categoryname = value; }
        }

        /// <summary>
        /// Written as a partlist element with one MEPElement child per entry; each entry's branches
        /// nest inside it.
        /// </summary>
        [XmlArray("partlist")]
        [XmlArrayItem(typeof(MEPElement), ElementName = "MEPElement")]
        public List<MEPElement> MyMEPElements {
            get { return _myMepelements; }
            set { _myMepelements = value; }
        }

        /// <summary>
        /// Create Basic Structure 
        /// </summary>
        /// <param name="treeNode"></param>
        /// <param name="doc"></param>
        internal void Parse(TreeNode treeNode, Document doc) {
            // Constructing the root appends its whole main run to this list before the root itself
            // is added, because each element adds its first child during its own construction, so
            // the list ends up leaf first. Example: a chain R→A→B is stored as B, A, R.
            _myMepelements.Add(new MEPElement(_myMepelements, treeNode, doc));
            // Reversing gives root-first order R, A, B; this relies on the list holding nothing
            // before the call.
            _myMepelements.Reverse();

            // Reverse
            foreach (MEPElement item in _myMepelements) {
                // Branch lists are filled in the same leaf-first way, so each one is reversed too.
                RevertItemLists(item);
            }
        }

        /// <summary>
        /// Reverses each branch list of the element in place, then recurses into every element of
        /// that branch so nested branches are put in order at any depth. The order of the branches
        /// within MySubElements is kept as built, which follows the order of the child nodes.
        /// </summary>
        private void RevertItemLists(MEPElement el) {
            foreach (SubMEPElements l1ChildElements in el.MySubElements) {
                l1ChildElements.Reverse();
                foreach (MEPElement item in l1ChildElements) {
                    RevertItemLists(item);
                }
            }
        }

        /// <summary>
        /// CalcIndex Starts Index Calculation from the First Level to Sub-Level
        /// </summary>
        /// <param name="doc"></param>
        internal void CalcIndex(Document doc) {
            // runcounter grows across the whole tree and is never reset; partcounter counts
            // positions within the run being numbered.
            int runcounter = 1;
            int partcounter = 1;
            string prefix = "";
            string suffix = "";
            // If the dialog is cancelled, prefix and suffix stay empty and IndexNumber then leaves
            // them out.
            dlgIndex dlgIndex = new dlgIndex();
            if (dlgIndex.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                prefix = dlgIndex.IndexPrefix;
                suffix = dlgIndex.IndexSuffix;
            }
            // Main-run elements become 1.1, 1.2, 1.3 and so on, in list order.
            foreach (MEPElement item in _myMepelements) {
                WriteIndex(runcounter, partcounter, item, prefix, suffix);
                partcounter++;
            }
            // Each branch list gets the next run and restarts parts at 1.
            foreach (MEPElement item in _myMepelements) {
                // Runs are handed out depth first: a branch is numbered in full, then its own
                // sub-branches, before the next sibling branch. Example: a main run of three, a
                // two-element branch on the first element whose first element has a one-element
                // branch, and a one-element branch on the second element gives 1.1 to 1.3, then
                // 2.1 and 2.2, then 3.1, then 4.1.
                if (item.MySubElements.Count > 0) {
                    foreach (SubMEPElements l1ChildElements in item.MySubElements) {
                        runcounter++;
                        partcounter = 1;
                        //Write Index of First Element
                        foreach (MEPElement listelement in l1ChildElements) {
                            WriteIndex(runcounter, partcounter, listelement, prefix, suffix);
                            partcounter++;
                        }
                        //Iterate further Sub-Level Elements
                        foreach (MEPElement listelement in l1ChildElements) {
                            // runcounter is passed by reference so run numbers taken deep in the
                            // recursion are not handed out again to later branches.
                            CalcIndexSub(listelement, ref runcounter, partcounter, prefix, suffix, doc, l1ChildElements);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same step one level down: each branch of item takes the next run, its elements get parts
        /// counting from 1, then each element's own branches are numbered recursively.
        /// </summary>
        private void CalcIndexSub(MEPElement item, ref int run, int part, string prefix, string suffix, Document doc, List<MEPElement> list) {
            if (item.MySubElements.Count > 0) {
                foreach (SubMEPElements subelement in item.MySubElements) {
                    run = run + 1;
                    part = 1;
                    foreach (MEPElement element in subelement) {
                        WriteIndex(run, part, element, prefix, suffix);
                        part++;
                    }
                    foreach (MEPElement element in subelement) {
                        CalcIndexSub(element, ref run, part, prefix, suffix, doc, subelement);
                    }
                }
            }
        }

        /// <summary>
        /// Pass Value to Item IndexWriter
        /// </summary>
        /// <param name="run">int</param>
        /// <param name="part">int</param>
        /// <param name="item">MEPElement</param>
        private void WriteIndex(int run, int part, MEPElement item, string prefix, string suffix) {
            // Only stores the four values; IndexNumber combines them each time it is read.
            item.IndexPrefix = prefix;
            item.IndexSuffix = suffix;
            item.IndexRun = run;
            item.IndexPart = part;
        }

        /// <summary>
        /// Calc VOB Values
        /// </summary>
        /// <param name="doc">Revit Doc</param>
        internal void CalcVOB(Document doc) {
            // Visits every element of the tree, main run and branches at any depth, and gives each
            // segment extensions measured against its neighbours in its own list.
            foreach (MEPElement item in _myMepelements) {
                if (item.MyType == MEPElementTypes.Segment) {
                    CalcAdditionalLength(item, doc, _myMepelements);
                }
                foreach (SubMEPElements l1ChildElements in item.MySubElements) {
                    foreach (MEPElement listelement in l1ChildElements) {
                        CalcVOBSub(listelement, doc, l1ChildElements);
                    }
                }
            }
        }

        /// <summary>
        /// Recursive part of CalcVOB: m_lst is the list containing start, so FindPrevious and
        /// FindNext look at neighbours within the same run or branch.
        /// </summary>
        private void CalcVOBSub(MEPElement start, Document doc, List<MEPElement> m_lst) {
            if (start.MyType == MEPElementTypes.Segment) {
                CalcAdditionalLength(start, doc, m_lst);
            }
            foreach (List<MEPElement> subelementlist in start.MySubElements) {
                foreach (MEPElement subelement in subelementlist) {
                    CalcVOBSub(subelement, doc, subelementlist);
                }
            }
        }

        /// <summary>
        /// Sets LengthExtA from the previous element and LengthExtB from the next one, each as the
        /// distance in millimetres from that neighbour's insertion point to the nearer pipe end.
        /// </summary>
        private void CalcAdditionalLength(MEPElement item, Document doc, List<MEPElement> m_lst) {
            //Parameter Holen von Item + neue Länge berechnen
            Element element = GetElementById(new ElementId(item.Id), doc);
            //Conversion for ConnectorPoints
            XYZ pntA = new XYZ();
            XYZ pntB = new XYZ();
            Unit m_convert = new UnitFoot();
            //Key to see if conversion worked out
            bool HasLenghtValue = false;
            // Only Pipe elements supply end points; any other segment keeps HasLenghtValue false
            // and its extensions unchanged.
            if (element is Pipe) {
                LocationCurve curve = element.Location as LocationCurve;
                if (!(curve == null)) {
                    pntA = curve.Curve.GetEndPoint(0);
                    pntB = curve.Curve.GetEndPoint(1);
                    HasLenghtValue = true;
                }
            }
            MEPElement previousItem = FindPrevious(item, m_lst);
            MEPElement nextItem = FindNext(item, m_lst);
            //Previous to extend
            if (previousItem != null & HasLenghtValue) {
                Element prvelement = GetElementById(new ElementId(previousItem.Id), doc);
                FamilyInstance famins = prvelement as FamilyInstance;
                // Only a neighbour that is a family instance, such as a fitting, sets an
                // extension; a neighbouring segment leaves it unchanged.
                if (!(famins == null)) {
                    XYZ location = (famins.Location as LocationPoint).Point;
                    // Revit coordinates are in feet, so distances are converted to millimetres
                    // like Length. Example: pipe ends at x=0 and x=10 ft and a fitting at x=-0.1
                    // ft give 0.1 ft (30.48 mm) and 10.1 ft; the smaller, 30.48 mm, becomes
                    // LengthExtA.
                    double distA = m_convert.Convert(location.DistanceTo(pntA), Unit.Millimeters);
                    double distB = m_convert.Convert(location.DistanceTo(pntB), Unit.Millimeters);
                    if (distA <= distB) {
                        item.LengthExtA = distA;
                    } else {
                        item.LengthExtA = distB;
                    }
                }
            }
            //Next to extend
            if (nextItem != null & HasLenghtValue) {
                Element nxtelement = GetElementById(new ElementId(nextItem.Id), doc);
                FamilyInstance famins = nxtelement as FamilyInstance;
                if (!(famins == null)) {
                    XYZ location = (famins.Location as LocationPoint).Point;
                    double distA = m_convert.Convert(location.DistanceTo(pntA), Unit.Millimeters);
                    double distB = m_convert.Convert(location.DistanceTo(pntB), Unit.Millimeters);
                    if (distA <= distB) {
                        item.LengthExtB = distA;
                    } else {
                        item.LengthExtB = distB;
                    }
                }
            }
        }

        /// <summary>
        /// Revit Element by ElementId
        /// </summary>
        /// <param name="eid">ElementId</param>
        /// <param name="doc">Document</param>
        /// <returns></returns>
        private Element GetElementById(ElementId eid, Document doc) {
            return doc.GetElement(eid);
        }

        /// <summary>
        /// Write Calculated Parameters
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="val"></param>
        internal void WriteCalculatedParameters(Document doc, MEPValue val) {
            // val selects the single parameter written: ALG_VOBLength for MEPValue.Length or
            // ALG_VOBIndexNumber for MEPValue.Index; other parameters are left alone.
            // Parameter.Set changes the document, which Revit allows only inside an open
            // transaction.
            foreach (MEPElement item in _myMepelements) {
                WriteCalculatedParametersForElement(item, doc, val);
                foreach (SubMEPElements l1ChildElements in item.MySubElements) {
                    foreach (MEPElement listelement in l1ChildElements) {
                        WriteCalculatedParametersSub(listelement, doc, l1ChildElements, val);
                    }
                }
            }
        }

        private void WriteCalculatedParametersSub(MEPElement start, Document doc, List<MEPElement> m_lst, MEPValue val) {
            // Writes start first, then every element of each branch below it, at any depth.
            WriteCalculatedParametersForElement(start, doc, val);
            foreach (List<MEPElement> subelementlist in start.MySubElements) {
                foreach (MEPElement subelement in subelementlist) {
                    WriteCalculatedParametersSub(subelement, doc, subelementlist, val);
                }
            }
        }

        private void WriteCalculatedParametersForElement(MEPElement item, Document doc, MEPValue val) {
            // An exception for one element is swallowed, so the walk goes on with the remaining
            // elements and nothing reports the failure.
            try {
                Element element = GetElementById(new ElementId(item.Id), doc);
                Unit m_convert = new UnitMillimeter();
                foreach (Parameter param in element.Parameters) {
                    if (param.Definition.Name == "ALG_VOBLength" && val == MEPValue.Length) {
                        // LengthVOB is in millimetres while Revit stores lengths in feet, so for
                        // example 1055.48 mm is written as about 3.463 ft.
                        double m_value = m_convert.Convert(item.LengthVOB, Unit.Feet);
                        param.Set(m_value);
                    } else if (param.Definition.Name == "ALG_VOBIndexNumber" && val == MEPValue.Index) {
                        string m_value = item.IndexNumber;
                        param.Set(m_value);
                    }
                }
            } catch (Exception) {
            }
        }

        /// <summary>
        /// For the last element the lookup at index plus one is out of range; the catch turns that
        /// into a null result, meaning no next neighbour.
        /// </summary>
        private MEPElement FindNext(MEPElement item, List<MEPElement> list) {
            MEPElement returnitem = null;
            try {
                if (list.IndexOf(item) <= list.Count - 1) {
                    returnitem = list[list.IndexOf(item) + 1];
                }
            } catch (Exception) {
            }
            return returnitem;
        }

        /// <summary>
        /// Returns null for the first element, whose index is 0, so it gets no previous neighbour.
        /// </summary>
        private MEPElement FindPrevious(MEPElement item, List<MEPElement> list) {
            MEPElement returnitem = null;
            try {
                if (list.IndexOf(item) > 0 && list.IndexOf(item) <= list.Count - 1) {
                    returnitem = list[list.IndexOf(item) - 1];
                }
            } catch (Exception) {
            }
            return returnitem;
        }
    }

    /// <summary>
    /// MEPElement as Base-Element in Tree (Governor)
    /// </summary>
    public class MEPElement {
        /// <summary>
        /// Node, document and target list are used only while the constructor builds the subtree;
        /// as private fields they are not written by XmlSerializer, and elements read back from XML
        /// leave them null.
        /// </summary>
        private TreeNode m_treenode;
        private Document m_document;
        private List<MEPElement> m_targetlist;
        private int m_IndexRun;
        private int m_IndexPart;
        private int _id;
        private string m_Indexnumber;
        private string _sName = "";
        private string _sCategory = "";
        private string _sParttype = "";
        private MEPElementTypes _sType;
        private string _Direction = "";
        private double _length;
        private double _lengthExtA;
        private double _lengthExtB;
        private double _lengthVOB;
        /// <summary>
        /// Side branches starting at this element; the element's continuation in its own run is in
        /// the list that contains it, not here.
        /// </summary>
        private List<SubMEPElements> _mySubElements;

        /// <summary>
        /// The four index values are left out of the XML; only the combined indexnumber attribute
        /// is written.
        /// </summary>
        [XmlIgnore]
        public int IndexRun {
            get { return m_IndexRun; }
            set { m_IndexRun = value; }
        }

        [XmlIgnore]
        public int IndexPart {
            get { return m_IndexPart; }
            set { m_IndexPart = value; }
        }

        [XmlIgnore]
        public string IndexPrefix {
            get { return m_IndexPrefix; }
            set { m_IndexPrefix = value; }
        }

        [XmlIgnore]
        public string IndexSuffix {
            get { return m_IndexSuffix; }
            set { m_IndexSuffix = value; }
        }


        /// <summary>
        /// These initial values appear in IndexNumber until WriteIndex overwrites prefix and
        /// suffix.
        /// </summary>
        string m_IndexPrefix = "Test";
        string m_IndexSuffix = "lala";

        /// <summary>
        /// Parameterless constructor used when XML is read; it only creates the branch list and
        /// reads no Revit data.
        /// </summary>
        public MEPElement() {
            BasicInit();
        }

        /// <summary>
        /// Reads this element's data and recursively builds every element below the node;
        /// targetList is the run this element belongs to, and the caller adds the element itself
        /// after construction.
        /// </summary>
        public MEPElement(List<MEPElement> targetList, TreeNode node, Document doc) {
            BasicInit();
            m_treenode = node;
            m_document = doc;
            m_targetlist = targetList;
            _id = node.Id.IntegerValue;
            DumpData();
        }

        private void BasicInit() {
            _mySubElements = new List<SubMEPElements>();
        }

        private Element GetElementById(ElementId eid) {
            return m_document.GetElement(eid);
        }

        /// <summary>
        /// Dump Properties
        /// </summary>
        private void DumpData() {
            // Family instances are classed by their MEPModel; anything else is treated as a
            // segment, with PartType set to its runtime class name and its curve length taken as
            // Length.
            Element element = GetElementById(m_treenode.Id);
            FamilyInstance famins = element as FamilyInstance;
            if (!(famins == null)) {
                MEPModel model = famins.MEPModel;
                // Mechanical equipment gets no Category or PartType, so both keep their empty
                // defaults.
                if (model is MechanicalEquipment) {
                    MyType = MEPElementTypes.MechanicalEquipment;
                } else if (model is MechanicalFitting) {
                    MechanicalFitting mf = model as MechanicalFitting;
                    MyType = MEPElementTypes.MechanicalFitting;
                    Category = element.Category.Name;
                    PartType = mf.PartType.ToString();
                } else {
                    MyType = MEPElementTypes.FamilyInstance;
                    Category = element.Category.Name;
                }
                Name = element.Name;
                Id = element.Id.IntegerValue;
            } else {
                string type = element.GetType().Name;
                MyType = MEPElementTypes.Segment;
                PartType = type;
                Name = element.Name;
                Id = element.Id.IntegerValue;
                LocationCurve curve = element.Location as LocationCurve;
                if (!(curve == null)) {
                    Unit m_convert = new UnitFoot();
                    // Curve length is in feet; for example 3.2808 ft becomes about 1000 mm.
                    Length = m_convert.Convert(curve.Curve.Length, Unit.Millimeters);
                }
            }
            // Child node 0 continues this element's run in the shared target list; every later
            // child starts a new branch list, which becomes the target list for that child's own
            // chain. Example: a node with children C0, C1 and C2 continues with C0 and adds two
            // branches, one starting at C1 and one at C2.
            foreach (TreeNode node in m_treenode.ChildNodes) {
                if (m_treenode.ChildNodes.IndexOf(node) == 0) {
                    m_targetlist.Add(new MEPElement(m_targetlist, node, m_document));
                }
                if (m_treenode.ChildNodes.IndexOf(node) > 0) {
                    SubMEPElements subElements = new SubMEPElements();
                    MySubElements.Add(subElements);
                    subElements.Add(new MEPElement(subElements, node, m_document));
                }
            }
        }

        [XmlAttribute("id")]
        public int Id {
            get { return _id; }
            set { _id = value; }
        }

        [XmlAttribute("indexnumber")]
        public string IndexNumber {
            // Built on every read as run.part, with the prefix in front and the suffix behind,
            // each joined by a dot and skipped when null or empty. Example: prefix A, suffix X,
            // run 2, part 3 give A.2.3.X; with both empty it is 2.3.
            get {
                string number = "";
                number = m_IndexRun.ToString() + "." + m_IndexPart.ToString();
                if (!string.IsNullOrEmpty(m_IndexPrefix))
                    number = m_IndexPrefix + "." + number;
                if (!string.IsNullOrEmpty(m_IndexSuffix))
                    number = number + "." + m_IndexSuffix;
                return number;
            }
            set { m_Indexnumber = value; }
        }

        [XmlAttribute("name")]
        public string Name {
            get { return _sName; }
            set { _sName = value; }
        }

        [XmlAttribute("category")]
        public string Category {
            get { return _sCategory; }
            set { _sCategory = value; }
        }

        [XmlAttribute("parttype")]
        public string PartType {
            get { return _sParttype; }
            set { _sParttype = value; }
        }

        [XmlAttribute("type")]
        public MEPElementTypes MyType {
            get { return _sType; }
            set { _sType = value; }
        }

        [XmlAttribute("direction")]
        public string Direction {
            get { return _Direction; }
            set { _Direction = value; }
        }

        [XmlAttribute("length")]
        public double Length {
            get { return _length; }
            set { _length = value; }
        }

        [XmlAttribute("lengthextensionA")]
        public double LengthExtA {
            get { return _lengthExtA; }
            set { _lengthExtA = value; }
        }

        [XmlAttribute("lengthextensionB")]
        public double LengthExtB {
            get { return _lengthExtB; }
            set { _lengthExtB = value; }
        }

        [XmlAttribute("lengthVOB")]
        public double LengthVOB {
            // Always recomputed as the segment length plus both extensions, for example 1000 +
            // 30.48 + 25 = 1055.48 mm, so a value given to the setter is replaced on the next
            // read.
            get {
                _lengthVOB = _length + _lengthExtA + _lengthExtB;
                return _lengthVOB;
            }
            set { _lengthVOB = value; }
        }

        /// <summary>
        /// Each branch is written as a subport element holding its MEPElement entries, so branches
        /// nest inside their parent in the XML.
        /// </summary>
        [XmlArray("myports")]
        [XmlArrayItem(typeof(SubMEPElements), ElementName = "subport")]
        public List<SubMEPElements> MySubElements {
            get { return _mySubElements; }
            set { _mySubElements = value; }
        }
    }

    /// <summary>
    /// Child Elements per MEPElement
    /// </summary>
    public class SubMEPElements : List<MEPElement> {
        /// <summary>
        /// Each branch is its own list type so XmlArrayItem can name it subport; the public
        /// parameterless constructor lets the serializer create it when XML is read.
        /// </summary>
        public SubMEPElements() { }
    }
}
