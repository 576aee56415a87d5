/*
 * Collects Revit helpers used across the add-in: turning selections, references and element ids
 * into one another, gathering pipe or duct elements tagged with the selected prefabrication job,
 * pulling a solid out of element geometry, and building bounding boxes aligned to an element or a
 * wall. GetAlignedBoundingBoxFromElement leans on GetSolidFromElement, GetBoundingBoxOfFitting and
 * TransformPoint to choose its box origin. The prefab query reads the selected job from
 * PrefabricationJobs.Instance and the parameter GUID from SharedParams. Methods that change the
 * model, such as DeleteElement and ActivateSymbol, act on the document passed in and need the
 * caller's open transaction.
 */
using Autodesk.Revit.DB;
using JalriTix.Cad.Rme.AEC;
using JalriTix.Cad.Rme.MEP.Vob.Prefabrication;
using JalriTix.Cad.Rme.Params;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;


namespace JalriTix.Cad.Rme.Utils
{
	public static class UtilRvt
	{
		#region Selected Element(s)

		/// <summary>
		/// Return a list of References for the elements being preselected by the user
		/// </summary>
		/// <param name="uidoc">The current UIDocument</param>
		/// <returns>A list of References for the elements being preselected by the user</returns>
		public static List<Reference> GetPreselection(UIDocument uidoc)
		{
			// Each preselected element id becomes a Reference to its element; with nothing
			// selected the list comes back empty.
			List<Reference> references = new List<Reference>();
			ICollection<ElementId> elementIds = uidoc.Selection.GetElementIds();
			if (elementIds != null)
			{
				references = new List<Reference>();
				foreach (ElementId elementId in elementIds)
				{
					references.Add(new Reference(uidoc.Document.GetElement(elementId)));
				}
			}
			return references;
		}

		internal static List<Element> GetElementsForSelectedPrefabJob(Document doc, bool isPrefabCalling)
		{
			IList<Element> mepElements = new List<Element>();
			
			// Without the prefab-job shared parameter in the document no element can carry a job,
			// so an empty list is returned before any filter is built.
			SharedParameterElement pFamily = SharedParameterElement.Lookup(doc,SharedParams.m_prefabJobGuid);
			if (pFamily == null)
			{
				return mepElements.ToList();
			}

			var paramProvider = new ParameterValueProvider(pFamily.Id);
			var evaluator = new FilterStringEquals();
			// Matches elements whose prefab-job parameter equals the selected job name exactly,
			// with case counted (the final true).
			var filterPrefab = new ElementParameterFilter(new FilterStringRule(paramProvider, evaluator,  PrefabricationJobs.Instance.SelectedPrefabJob, true));

			var fecPipe = new FilteredElementCollector(doc);
			if (isPrefabCalling)
			{
				// Pipe branch: pipes, then pipe fittings, then pipe accessories, instances only,
				// joined in that order.
				mepElements = fecPipe.WherePasses(filterPrefab)
										.OfCategory(BuiltInCategory.OST_PipeCurves)
										.WhereElementIsNotElementType()
										.ToElements();

				// A collector keeps the category it was narrowed to, so each further category gets
				// its own new collector sharing the same parameter filter.
				var fecPipeFitting = new FilteredElementCollector(doc);
				var pipeFittings = fecPipeFitting.WherePasses(filterPrefab)
										.OfCategory(BuiltInCategory.OST_PipeFitting)
										.WhereElementIsNotElementType()
										.ToElements();

				var fecPipeAccessory = new FilteredElementCollector(doc);
				var pipeAccessories = fecPipeAccessory.WherePasses(filterPrefab)
										.OfCategory(BuiltInCategory.OST_PipeAccessory)
										.WhereElementIsNotElementType()
										.ToElements();

				mepElements = mepElements.Concat(pipeFittings).ToList();
				mepElements = mepElements.Concat(pipeAccessories).ToList();
			}

			else
			{
				// Duct branch: ducts, duct fittings, duct accessories and air terminals, joined in
				// that order.
				mepElements = fecPipe.WherePasses(filterPrefab)
										.OfCategory(BuiltInCategory.OST_DuctCurves)
										.WhereElementIsNotElementType()
										.ToElements();

				var fecDuctFitting = new FilteredElementCollector(doc);
				var ductFittings = fecDuctFitting.WherePasses(filterPrefab)
												  .OfCategory(BuiltInCategory.OST_DuctFitting)
												  .WhereElementIsNotElementType()
												  .ToElements();

				var fecDuctAccessory = new FilteredElementCollector(doc);
				var ductAccessories = fecDuctAccessory.WherePasses(filterPrefab)
											   .OfCategory(BuiltInCategory.OST_DuctAccessory)
											   .WhereElementIsNotElementType()
											   .ToElements();

				var fecDuctTerminal = new FilteredElementCollector(doc);
				var ductTerminals = fecDuctTerminal.WherePasses(filterPrefab)
											   .OfCategory(BuiltInCategory.OST_DuctTerminal)
											   .WhereElementIsNotElementType()
											   .ToElements();

				mepElements = mepElements.Concat(ductFittings).ToList();
				mepElements = mepElements.Concat(ductAccessories).ToList();
				mepElements = mepElements.Concat(ductTerminals).ToList();
			}

			return mepElements.ToList();
		}

		public static void DeleteElement(Document doc, Element element)
		{
			try
			{
				// Any failure to delete is swallowed and the call returns quietly, so callers get
				// no sign that the element remains.
				doc.Delete(element.Id);
			}
			catch
			{
				return;
			}
		}

		public static Solid GetSolidFromElement(Element element)
		{
			Options opt = new Options();
			// Returns the first solid with positive volume, as found by GetSolid, or null.
			return GetSolid(element.get_Geometry(opt));
		}

		public static Solid GetSolid(GeometryElement geomElem)
		{
			Solid result = null;
			foreach (GeometryObject geometryObject in geomElem)
			{
				// For family instances, get geometry instance and look for possible Solid objects
				if (geometryObject is Solid s)
				{
					result = s;
					// A solid counts only when its volume is above zero; empty ones are skipped
					// and the search goes on.
					if (result.Volume > 0)
					{
						return result;
					}
				}

				if (geometryObject is GeometryInstance gInstance)
				{
					// GetInstanceGeometry gives a family instance's geometry in model coordinates,
					// so the solid lines up with the placed element.
					foreach (GeometryObject geometryObject2 in gInstance.GetInstanceGeometry())
					{
						if (geometryObject2 is Solid)
						{
							result = geometryObject2 as Solid;
							if (result.Volume > 0)
							{
								return result;
							}
						}
					}
				}
			}

			// Reached when no solid, direct or inside an instance, has positive volume; a
			// zero-volume solid seen earlier is not returned.
			return null;
		}

		/// <summary>
		/// Exclusive for fitting
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		public static GeometryElement GetBoundingBoxOfFitting(Element element)
		{
			Options options = new Options();
			// Transforming by the identity gives a plain copy of the geometry, whose
			// GetBoundingBox is used when no solid with volume was found.
			return element.get_Geometry(options).GetTransformed(Transform.Identity);
		}

		///<summary>
		/// Gets aligned bounding box of an element.
		///</summary>
		///<param name="elem">The element to get the aligned bounding box of.</param>
		public static BoundingBoxXYZ GetAlignedBoundingBoxFromElement(Element elem, WallTools wallTools)
		{
			Options options = new Options();
			// An element without geometry yields null here and the method returns null at the end.
			GeometryElement g = elem.get_Geometry(options)?.GetTransformed(Transform.Identity);

			if (g != null)
			{
				// The frame of the element: origin plus three axes; its inverse maps model points
				// into element coordinates.
				Transform modelToElementCoordinateTransform = Transform.Identity;
				
				XYZ xdir = null;
				XYZ ydir = null;
				
				// If it is a wall, get wall orientation
				if (wallTools != null)
				{
					// For walls the frame's X runs along the wall and its origin is the wall's
					// first point, so the box follows the wall's angle.
					ydir = XYZ.BasisZ;
					xdir = wallTools.GetWallDirection;
					modelToElementCoordinateTransform.Origin = wallTools.Pt1;
				}
				else
				{
					Solid bboxSolid = UtilRvt.GetSolidFromElement(elem);
					BoundingBoxXYZ bbox = null;

					if (bboxSolid == null)
					{
						// With no solid of positive volume, the box of the whole geometry is used
						// instead.
						bbox = GetBoundingBoxOfFitting(elem).GetBoundingBox();
					}
					else
					{
						bbox = bboxSolid.GetBoundingBox();
					}
					// The origin is the box's Min corner put into model coordinates through the
					// box's own transform; with no link TransformPoint equals
					// bbox.Transform.OfPoint.
					XYZ orig = TransformPoint(bbox.Min, bbox.Transform, null);
					xdir = XYZ.BasisX;
					ydir = new XYZ(0, 0, 1);
					modelToElementCoordinateTransform.Origin = orig;
				}

				modelToElementCoordinateTransform.BasisX = xdir.Normalize();
				// Y = Z × X and Z = X × Y make a right-handed frame; for X = (1,0,0) this gives Y
				// = (0,1,0) and Z = (0,0,1), the model axes.
				modelToElementCoordinateTransform.BasisY = ydir.CrossProduct(modelToElementCoordinateTransform.BasisX).Normalize();
				modelToElementCoordinateTransform.BasisZ = modelToElementCoordinateTransform.BasisX.CrossProduct(modelToElementCoordinateTransform.BasisY).Normalize();
				
				// A frame that is not orthonormal or is mirrored is rejected and no box is given.
				if (!modelToElementCoordinateTransform.IsConformal || modelToElementCoordinateTransform.Determinant < 0.0)
				{
					return null;
				}

				Transform modelToElementTransform = modelToElementCoordinateTransform.Inverse;
				// Moving the geometry into the element's frame makes its box there line up with
				// the element.
				BoundingBoxXYZ aligned = g.GetTransformed(modelToElementTransform).GetBoundingBox();

				// Max.X below Min.X marks a box that came back empty or inverted.
				if (aligned.Max.X < aligned.Min.X)
				{
					// Bounding box of a 3D view and dependent elements span across the whole project
					// There is no solution
					// Doing a workaround by querying coordinates of its faces
					List<XYZ> solidFacesCoord = new List<XYZ>();
					foreach (Solid solid in g.OfType<Solid>())
					{
						foreach (Edge edge in solid.Edges)
						{
							// Tessellating every edge gives points on the solids' surfaces; their
							// per-axis extremes bound the geometry.
							solidFacesCoord.AddRange(edge.Tessellate());
						}
					}
					aligned = new BoundingBoxXYZ();
					// Points are mapped into the element's frame before the extremes are taken,
					// matching the normal path.
					solidFacesCoord = solidFacesCoord.Select(pt => modelToElementTransform.OfPoint(pt)).ToList();
					
					if (solidFacesCoord.Any())
					{
						aligned = new BoundingBoxXYZ();
						aligned.Max = new XYZ(solidFacesCoord.Max(pt => pt.X), solidFacesCoord.Max(pt => pt.Y), solidFacesCoord.Max(pt => pt.Z));
						aligned.Min = new XYZ(solidFacesCoord.Min(pt => pt.X), solidFacesCoord.Min(pt => pt.Y), solidFacesCoord.Min(pt => pt.Z));
					}
					else
					{
						// No solid edges means no points, so no box can be built.
						return null;
					}
				}
				// Frame × previous transform keeps Min and Max in element coordinates while
				// placing the box in the model at the element's position and angle.
				aligned.Transform = modelToElementCoordinateTransform.Multiply(aligned.Transform);
				return aligned;
			}
			return null;
		}

		/// <summary>
		/// Returns a BoundingBox element for a selection of elements mspecified by user.
		/// </summary>
		/// <param name="doc">The current Document</param>
		/// <param name="MaxPoints">List of coordinates for Max point of all solids in Selections</param>
		/// <param name="MinPoints">List of coordinates for Min points of all solids in Selections</param>
		/// <returns>BoundingBox element for a selection of elements</returns>
		public static BoundingBoxXYZ GetBoundingBoxForSelectedElements(Document doc, List<XYZ> MaxPoints, List<XYZ> MinPoints)
		{
			// Each corner is tracked per axis; maxima start at Double.MinValue and minima at
			// Double.MaxValue, so any real point replaces them.
			XYZ minX = new XYZ(Double.MaxValue, Double.MaxValue, Double.MaxValue);
			XYZ minY = new XYZ(Double.MaxValue, Double.MaxValue, Double.MaxValue);
			XYZ minZ = new XYZ(Double.MaxValue, Double.MaxValue, Double.MaxValue);
			XYZ maxX = new XYZ(Double.MinValue, Double.MinValue, Double.MinValue);
			XYZ maxY = new XYZ(Double.MinValue, Double.MinValue, Double.MinValue);
			XYZ maxZ = new XYZ(Double.MinValue, Double.MinValue, Double.MinValue);

			// Maxima come only from MaxPoints and minima only from MinPoints, each axis on its
			// own; e.g. MaxPoints (1,5,2) and (3,0,4) give Max (3,5,4). With empty lists the start
			// values stay in the box.
			foreach (XYZ minPt in MaxPoints)
			{
				if (minPt.X > maxX.X)
				{
					maxX = minPt;
				}
				if (minPt.Z > maxZ.Z)
				{
					maxZ = minPt;
				}
				if (minPt.Y > maxY.Y)
				{
					maxY = minPt;
				}
			}
			foreach (XYZ maxPt in MinPoints)
			{
				if (maxPt.X < minX.X)
				{
					minX = maxPt;
				}
				if (maxPt.Z < minZ.Z)
				{
					minZ = maxPt;
				}
				if (maxPt.Y < minY.Y)
				{
					minY = maxPt;
				}
			}

			// The box keeps its default identity transform, so its corners are in the coordinates
			// the points were given in.
			BoundingBoxXYZ bbox = new BoundingBoxXYZ
			{
				Max = new XYZ(maxX.X, maxY.Y, maxZ.Z),
				Min = new XYZ(minX.X, minY.Y, minZ.Z)
			};

			return bbox;
		}

		public static Solid GetSolidBoundingBox(BoundingBoxXYZ bbox)
		{
			// Bottom face, top face will be determined by extrusion
			XYZ pt0 = new XYZ(bbox.Min.X, bbox.Min.Y, bbox.Min.Z);
			XYZ pt1 = new XYZ(bbox.Max.X, bbox.Min.Y, bbox.Min.Z);
			XYZ pt2 = new XYZ(bbox.Max.X, bbox.Max.Y, bbox.Min.Z);
			XYZ pt3 = new XYZ(bbox.Min.X, bbox.Max.Y, bbox.Min.Z);
			Line edge0 = Line.CreateBound(pt0, pt1);
			Line edge1 = Line.CreateBound(pt1, pt2);
			Line edge2 = Line.CreateBound(pt2, pt3);
			Line edge3 = Line.CreateBound(pt3, pt0);

			List<Curve> edges = new List<Curve>();
			edges.Add(edge0);
			edges.Add(edge1);
			edges.Add(edge2);
			edges.Add(edge3);

			// Extruding the bottom rectangle upward by the box height gives the full box; a box
			// flat in X or Y gives a zero-length edge that Line.CreateBound rejects.
			double offset = bbox.Max.Z - bbox.Min.Z;
			CurveLoop curveLoop = CurveLoop.Create(edges);

			// The extrusion is built in the box's own coordinates and then placed by
			// bbox.Transform, so boxes from GetAlignedBoundingBoxFromElement come out rotated to
			// match their element.
			return SolidUtils.CreateTransformed(GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { curveLoop }, XYZ.BasisZ, offset), bbox.Transform);
		}

		#endregion

		#region Geometries

		/// <summary>
		/// Transform a point from the local coordinate system of a shared Revit instance to an adaptive point placed in a project family in-place.
		/// </summary>
		/// <param name="point">The location point</param>
		/// <param name="transform">Transformation matrix from the cooridnate system of the shared Revit instance to the adaptive point</param>
		/// <param name="rvtLink">The Revit link element</param>
		/// <returns></returns>
		public static XYZ TransformPoint(XYZ point, Transform transform, RevitLinkInstance rvtLink)
		{
			double x2, y2, z2;
			XYZ linkedTransform;
			XYZ vector1, vector2, vector3;
			
			x2 = point.X;
			y2 = point.Y;
			z2 = point.Z;
			vector1 = transform.get_Basis(0);
			vector2 = transform.get_Basis(1);
			vector3 = transform.get_Basis(2);
			// With a link, only the origin is moved through the link's total transform; the basis
			// vectors are applied unchanged.
			if (rvtLink != null)
			{
				linkedTransform = rvtLink.GetTotalTransform().OfPoint(transform.Origin);
			}
			else
			{
				linkedTransform = transform.Origin;
			}

			// Calculate result.
			double xOut, yOut, zOut;
			// Point times basis plus origin; e.g. with identity bases, origin (10,0,0) and point
			// (1,2,3) the result is (11,2,3).
			xOut = x2 * vector1.X + y2 * vector2.X + z2 * vector3.X + linkedTransform.X;
			yOut = x2 * vector1.Y + y2 * vector2.Y + z2 * vector3.Y + linkedTransform.Y;
			zOut = x2 * vector1.Z + y2 * vector2.Z + z2 * vector3.Z + linkedTransform.Z;
			return new XYZ(xOut, yOut, zOut);
		}

		#endregion

		#region Revit Link

		public static Element GetLinkedElementFromHostDocument(Document doc, Reference reference)
		{
			Element element = doc.GetElement(reference);
			// A reference into a linked model resolves in the host to the link instance, so the
			// element is looked up in the link's document by LinkedElementId.
			if (element is RevitLinkInstance)
			{
				return (element as RevitLinkInstance).GetLinkDocument().GetElement(reference.LinkedElementId);
			}
			else
			{
				return doc.GetElement(reference);
			}
		}

		#endregion

		#region Family Symbol

		/// <summary>
		/// Returns the FamilySymbol associated with the Family
		/// </summary>
		/// <param name="family">The current family</param>
		/// <param name="symbolName">The name of family symbol</param>
		/// <returns>The FamilySymbol associated with the argument Family</returns>
		public static FamilySymbol GetFamilySymbolByName(Family family, string symbolName)
		{
			FamilySymbol symbol = null;
			// If no type matches, null is returned.
			foreach (ElementId id in family.GetFamilySymbolIds())
			{
				// Type names are compared exactly, with case counted, and the first match wins.
				symbol = family?.Document.GetElement(id) as FamilySymbol;
				if (symbol?.Name == symbolName)
				{
					return symbol;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the Family's Name
		/// </summary>
		/// <param name="e">The element associated with the family of family symbol</param>
		/// <returns>The Family's Name</returns>
		public static string GetFamilyName(Element e)
		{
			var f = e as Family;
			if (f != null)
			{
				return f.Name;
			}
			var s = e as FamilySymbol;
			if (s != null)
			{
				return s.FamilyName;
			}
			// Any other element is traced through its type; a null element or one with no valid
			// type gives an empty string.
			var typeId = e?.GetTypeId();
			if (typeId == null || typeId == ElementId.InvalidElementId)
			{
				return "";
			}
			var type = e.Document.GetElement(typeId) as ElementType;
			return type?.FamilyName ?? "";
		}

		public static void ActivateSymbol(this FamilySymbol symbol)
        {
			// Activation changes the document, so a transaction must be open; checking IsActive
			// first skips the change when it is not needed.
			if (!symbol.IsActive)
			{
				symbol.Activate();
			}
		}


		#endregion

		#region Family

		public static bool IsSystemFamily(Element elem)
		{
			// Anything that is not a family instance or family type counts as a system family, a
			// null element included.
			bool isSystemFamily = true;
			if (elem is FamilyInstance)
				isSystemFamily = false;
			else if (elem is FamilySymbol)
				isSystemFamily = false;
			return isSystemFamily;
		}

		public static bool IsInPlaceFamily(Element elem)
		{
			bool isInPlace = false;
			if (UtilRvt.IsSystemFamily(elem))
				return isInPlace;
			FamilyInstance fi = elem as FamilyInstance;
			// A missing symbol or family gives false.
			if (fi == null || fi?.Symbol == null || fi.Symbol?.Family == null)
				return isInPlace;
			isInPlace = fi.Symbol.Family.IsInPlace == true;
			return isInPlace;
		}

		#endregion

		#region Misc

		public static Element FindElementByName(Document doc, Type targetType, string targetName)
		{
			// Returns the first element of the class whose Name equals targetName exactly, or
			// null.
			return new FilteredElementCollector(doc).OfClass(targetType).FirstOrDefault<Element>(e => e.Name.Equals(targetName));
		}

		public static Element FindElementById(this Document doc, Type targetType, int id)
		{
			var elemId = new ElementId(id);
			// Walks every element of the class to find the id; an id that exists but belongs to
			// another class yields null.
			return new FilteredElementCollector(doc).OfClass(targetType).FirstOrDefault<Element>(e => e.Id.Equals(elemId));
		}

		public static FamilySymbol FindFamilySymbol(Document doc, string familyName, string symbolName)
		{
			foreach (Family f in new FilteredElementCollector(doc).OfClass(typeof(Family)))
			{
				// Family and type names are compared exactly; the first type match in the first
				// matching family is returned.
				if (f.Name.Equals(familyName))
				{
					foreach (ElementId id in f.GetFamilySymbolIds())
					{
						FamilySymbol s = doc.GetElement(id) as FamilySymbol;
						if (s.Name == symbolName)
						{
							return s;
						}
					}
				}
			}
			return null;
		}

		internal static void LinkedTotalTransform(RevitLinkInstance rvtLink, Transform transform)
		{
			try
			{
				if (rvtLink != null && transform != null)
				{
					Transform linkedTransform = rvtLink.GetTotalTransform();
					// Only the origin is moved into host coordinates, in place on the caller's
					// transform; its bases stay as they are, and any exception is swallowed.
					transform.Origin = linkedTransform.OfPoint(transform.Origin);
				}
			}

			catch (Exception)
			{
			}
		}

		public static List<Element> ConvertReferencesToElements(this Document doc, List<Reference> references)
		{
			List<Element> elements = new List<Element>();

			foreach (Reference reference in references)
			{
				Element element = doc.GetElement(reference);
				// References that no longer resolve to an element are dropped, so the result can
				// be shorter than the input.
				if (element != null)
				{
					elements.Add(element);
				}
			}

			return elements;
		}

		public static List<Reference> ConvertElementIdsToReferences(Document doc, List<Element> collection)
		{
			List<Reference> references = new List<Reference>();

			// A null list gives an empty list rather than an error.
			if (collection == null)
			{
				return references;
			}
			else
			{
				if (collection != null)
				{
					foreach (Element elementID in collection)
					{
						// Each element is fetched again by id from doc and wrapped in a new
						// Reference.
						references.Add(new Reference(doc.GetElement(elementID.Id)));
					}
				}
				return references;
			}
		}

		#endregion
	}
}
