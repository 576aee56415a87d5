// Stand-in for Revit's selection: the elements selected beforehand and the picks a command asks for, answered
// from what the host program was given (--select, --pick: element ids or a point x,y,z in feet); a pick with no
// answer left is cancelled as a user's Esc is.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Nothing, Element, PointOnElement, Edge, Face, LinkedElement, Subelement }

    [Flags]
    public enum ObjectSnapTypes { None = 0, Endpoints = 1, Midpoints = 2, Nearest = 4, WorkPlaneGrid = 8, Intersections = 16, Centers = 32, Perpendicular = 64, Tangents = 128, Quadrants = 256, Points = 512, CentersOfLinkedElements = 1024 }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);
        bool AllowReference(Reference reference, XYZ position);
    }

    public class Selection
    {
        /// <summary>Answers for picks, in order.</summary>
        internal static readonly Queue<string> Picks = new Queue<string>();
        readonly Document doc;
        List<ElementId> selected = new List<ElementId>();
        internal Selection(Document doc) { this.doc = doc; }

        public ICollection<ElementId> GetElementIds() => selected.ToList();
        public void SetElementIds(ICollection<ElementId> elementIds) => selected = elementIds.ToList();

        string Next(string prompt)
        {
            Console.WriteLine("Pick: " + prompt);
            if (Picks.Count == 0) throw new Exceptions.OperationCanceledException();
            var answer = Picks.Dequeue();
            Console.WriteLine("  " + answer);
            return answer;
        }

        IList<Reference> Elements(string answer, ISelectionFilter filter)
        {
            var list = new List<Reference>();
            foreach (var s in answer.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var e = doc.GetElement(new ElementId(int.Parse(s, CultureInfo.InvariantCulture)));
                if (e == null || filter != null && !filter.AllowElement(e)) { Console.WriteLine("  " + s + " cannot be picked"); continue; }
                list.Add(new Reference(e));
            }
            return list;
        }

        public Reference PickObject(ObjectType objectType) => PickObject(objectType, null, "");
        public Reference PickObject(ObjectType objectType, string statusPrompt) => PickObject(objectType, null, statusPrompt);
        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter) => PickObject(objectType, selectionFilter, "");
        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            var list = Elements(Next(statusPrompt), selectionFilter);
            if (list.Count == 0) throw new Exceptions.OperationCanceledException();
            return list[0];
        }

        public IList<Reference> PickObjects(ObjectType objectType) => PickObjects(objectType, null, "");
        public IList<Reference> PickObjects(ObjectType objectType, string statusPrompt) => PickObjects(objectType, null, statusPrompt);
        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter) => PickObjects(objectType, selectionFilter, "");
        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt) => Elements(Next(statusPrompt), selectionFilter);
        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt, IList<Reference> pPreSelected) => Elements(Next(statusPrompt), selectionFilter);

        public IList<Element> PickElementsByRectangle() => PickElementsByRectangle(null, "");
        public IList<Element> PickElementsByRectangle(string statusPrompt) => PickElementsByRectangle(null, statusPrompt);
        public IList<Element> PickElementsByRectangle(ISelectionFilter selectionFilter, string statusPrompt) =>
            Elements(Next(statusPrompt), selectionFilter).Select(r => doc.GetElement(r)).ToList();

        public XYZ PickPoint() => PickPoint(ObjectSnapTypes.None, "");
        public XYZ PickPoint(string statusPrompt) => PickPoint(ObjectSnapTypes.None, statusPrompt);
        public XYZ PickPoint(ObjectSnapTypes snapSettings) => PickPoint(snapSettings, "");
        public XYZ PickPoint(ObjectSnapTypes snapSettings, string statusPrompt)
        {
            var p = Next(statusPrompt).Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return new XYZ(p[0], p[1], p.Length > 2 ? p[2] : 0);
        }
    }
}
