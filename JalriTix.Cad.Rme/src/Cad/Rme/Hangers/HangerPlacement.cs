/*
 * Places a round hanger family instance on an MEP element and sizes it. The point is where the
 * element's base line meets a dummy line from the dummy box, at the height of the base line's
 * start. The family document is opened to read the lookup table's diameter column, and the next
 * size up from the element's diameter is written to the hanger. The rod length comes from the
 * height gap to the dummy box top, and the hanger is turned to follow the element. A rod shorter
 * than 10 deletes the instance instead.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Fabrication;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using BuildingCoder;
using Parameters = JalriTix.Cad.Rme.Params.Parameters;

namespace JalriTix.Cad.Rme.Hangers
{
    public class HangerPlacement
    {
        #region constants
        private const string _hangerLookupTableName = "ALG_Abhaengung_CSV";
        private const string _hangerDiametersColumnName = "Rohr_durchmesser";
        private const string _hangerRodLengthParameter = "ALG_Abhaengung_Gewinde_laenge_code";
        private const string _hangerDiameterParameter = "ALG_Abhaengung_Rohr_durchmesser";
        private const string _abhaengung_Clamp_aussenkante_parm = "ALG_Abhaengung_Clamp_aussenkante";
        private const string _abhaengung_adapter_laenge_parm = "ALG_Abhaengung_adapter_laenge";
        #endregion

        public Document RevitDoc { get; set; }
        readonly string _profileBarHeight;
        private FamilySymbol HangerSymbol { get; set; }

        /// <summary>
        /// The hanger type is looked up once, from the round hanger type id in
        /// GlobalSettingsHangers. If it is not found, HangerSymbol is null and every placement call
        /// stops with a dialog. profileBarHeight is kept as text and parsed when used.
        /// </summary>
        public HangerPlacement(Document doc, string profileBarHeight)
        {
            RevitDoc = doc;
            this.HangerSymbol = Utils.UtilRvt.FindElementById(doc, typeof(FamilySymbol), GlobalSettingsHangers.Instance.SelectedRoundHangerFamilySymbolId) as FamilySymbol;
            this._profileBarHeight = profileBarHeight;
        }

        private double GetHangerRodLength(string Clamp_radius, string Adapter_height, double Length_intersection, Autodesk.Revit.DB.Instance Instance) 
        {
            NumberFormatInfo numberFormatInfo = new NumberFormatInfo();
            numberFormatInfo.NumberDecimalSeparator = ".";
            numberFormatInfo.NumberGroupSeparator = ",";

            string clampHeight = Parameters.GetParameter(Instance, Clamp_radius).AsValueString();
            string AdapterHeight = Parameters.GetParameter(Instance, Adapter_height).AsValueString();

            double addValues = Convert.ToDouble(clampHeight,numberFormatInfo) + Convert.ToDouble(AdapterHeight, numberFormatInfo);

            return Length_intersection - addValues;
        }

        public FamilyInstance PlaceHangerOnElement(Element e, Element dummybox, XYZ dummyBBoxMax , HangerPlacementType placementType) 
        {
            if (HangerSymbol == null)
            {
                Autodesk.Revit.UI.TaskDialog.Show("Hanger Placement", "The hanger family could not be found, please be sure to setup configurations correctly.");
                return null;
            }

            JalriTix.Cad.Rme.AEC.Intersection intersection = new JalriTix.Cad.Rme.AEC.Intersection();

            string profileHeight = String.Empty;

            Autodesk.Revit.DB.FamilyInstance newInstance;


            JalriTix.Cad.Rme.AEC.MepTools mepTools = new JalriTix.Cad.Rme.AEC.MepTools(null);
            var intersectionLine = mepTools.GetBaseLineForMEPElement(e);

            var lineIntersectionPoint = intersectionLine.GetEndPoint(0);

            var dummyCurve = mepTools.CreateDummyLine(dummybox, lineIntersectionPoint);


            // X and Y come from the intersection of the element's base line with the dummy line. Z
            // is taken from the base line's start point.
            XYZ pointXY = BuildingCoder.Util.Intersection(intersectionLine, dummyCurve);

            XYZ pointXYZ = new XYZ(pointXY.X, pointXY.Y, lineIntersectionPoint.Z);

            // Vertical unit line through the placement point, used later as the rotation axis.
            var projectionLine = Autodesk.Revit.DB.Line.CreateBound(new XYZ(pointXYZ.X, pointXYZ.Y, 0), new XYZ(pointXYZ.X, pointXYZ.Y, 1));

            #region profileHeight
            

            // Pipes and fabrication parts report their outer diameter, and ducts their diameter.
            // For any other element type, profileHeight stays empty.
            if (e is Autodesk.Revit.DB.Plumbing.Pipe)
            {
                profileHeight = (e as Autodesk.Revit.DB.Plumbing.Pipe).get_Parameter(BuiltInParameter.RBS_PIPE_OUTER_DIAMETER).AsValueString();
            }

            if (e is Autodesk.Revit.DB.FabricationPart)
            {
                profileHeight = (e as Autodesk.Revit.DB.FabricationPart).get_Parameter(BuiltInParameter.RBS_PIPE_OUTER_DIAMETER).AsValueString();
            }

            if (e is Autodesk.Revit.DB.Mechanical.Duct)
            {
                profileHeight = (e as Autodesk.Revit.DB.Mechanical.Duct).get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM).AsValueString();
            }
            #endregion

            // A failed parse leaves 0, so an unlisted element type or an unreadable bar height
            // counts as 0.
            double.TryParse(this._profileBarHeight, out var profBarHeight);
            double.TryParse(profileHeight, out var pipeHeight);

            double center_length = 0;


            // Vertical distance from the placement point up to the dummy box top, in millimetres.
            // Multiple placement also subtracts the profile bar height, e.g. 600 with a bar height
            // of 41 gives 559.
            if (placementType == HangerPlacementType.Multiple)
            {
                center_length = (Utils.UnitConversion.ConvertFromFeetToMM(pointXYZ.DistanceTo(new XYZ(pointXYZ.X, pointXYZ.Y, dummyBBoxMax.Z))) - profBarHeight);
            }
            else
            {
                center_length = Utils.UnitConversion.ConvertFromFeetToMM(pointXYZ.DistanceTo(new XYZ(pointXYZ.X, pointXYZ.Y, dummyBBoxMax.Z)));
            }

            using (Transaction trans = new Transaction(RevitDoc))
            {
                trans.Start("Hanger placement");

                JalriTix.Cad.Rme.Utils.UtilRvt.ActivateSymbol(HangerSymbol);
                
                    
                    newInstance = RevitDoc.Create.NewFamilyInstance(pointXYZ, HangerSymbol, StructuralType.NonStructural);

                    RevitDoc.Regenerate();

                trans.Commit();
            }

            #region Set Lookup Table Parameters

            // The lookup table name is read from the placed instance, so the instance must already
            // exist.
            string lookupTableName = JalriTix.Cad.Rme.Params.Parameters.GetParameter(newInstance, _hangerLookupTableName).AsValueString();

            Family family = HangerSymbol.Family;
            // EditFamily is called only after the placement transaction has committed, because
            // Revit does not allow opening a family for editing while a transaction is open in the
            // document.
            Document familyDocument = RevitDoc.EditFamily(family);

            Autodesk.Revit.DB.ElementId familyId = familyDocument.OwnerFamily.Id;

           JalriTix.Cad.Rme.LookupTables.LookupManager lookupManager = new JalriTix.Cad.Rme.LookupTables.LookupManager(familyDocument, familyId);

           var rohrDurchmesser = lookupManager.GetValuesFromColumn(lookupTableName, _hangerDiametersColumnName);
            double rohrDurchmesserWert = 0;

            // Picks the first column value that is at least the element's diameter, in the order
            // the lookup manager returns them. For example, 15, 20 and 25 with a diameter of 22
            // give 25. If no value qualifies, 0 is written.
            foreach (var item in rohrDurchmesser)
            {
                if (item >= pipeHeight)
                {
                    rohrDurchmesserWert = item;
                    break;
                }
            }

            // Closed without saving, since values were only read from it.
            familyDocument.Close(false);

            using (Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(RevitDoc))
            {
                transaction.Start("Hanger dimensions");

                // Written as invariant text with two decimals, e.g. 25.00.
                JalriTix.Cad.Rme.Params.Parameters.GetParameter(newInstance, _hangerDiameterParameter).SetValueString(rohrDurchmesserWert.ToString("0.00", CultureInfo.InvariantCulture));

                transaction.Commit();
            }
            #endregion

            if (placementType == HangerPlacementType.Singular)
            {
                using (Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(RevitDoc))
                {
                    transaction.Start("Hanger dimensions");

                    // Only single placement sets this parameter, to 1.
                    JalriTix.Cad.Rme.Params.Parameters.GetParameter(newInstance, "ALG_Abhaengung_Schlaganker").Set(1);

                    transaction.Commit();
                }
            }

            // The rod length is the centre length minus the clamp outer edge and adapter length
            // read from the placed instance. Below 10, the hanger is deleted in its own
            // transaction and null is returned, e.g. 300 − 120 − 175 = 5.
            var rodLength = GetHangerRodLength(_abhaengung_Clamp_aussenkante_parm, _abhaengung_adapter_laenge_parm, center_length,newInstance);
            if(rodLength < 10)
            {
                MessageBox.Show($"Error: The hangers were not placed on the MEP element/pipe(Element id-{e.Id}) because this element is close to the profile bar.");
                using (Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(RevitDoc))
                {
                    transaction.Start("Delete instace");
                    RevitDoc.Delete(newInstance.Id);
                    transaction.Commit();
                }
                
                return null;
            }
      
                using (Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(RevitDoc))
                {
                    transaction.Start("Hanger rotation");

                    #region Hanger Rotation

                    var box = e.get_BoundingBox(RevitDoc.ActiveView);

                    var prefabVector = intersection.MEPTools.GetElementXVector(e);

                    var elementVector = intersection.MEPTools.SignConversion(prefabVector);

                    var xVector = new g3.Vector3d(1, 0, 0);

                    // Angle in radians between global X and the element's X vector after
                    // SignConversion.
                    var angle = xVector.AngleR(elementVector);

                    double rotationAngle = 0;
                    // Pipes and ducts use the angle as is, and every other element gets an extra
                    // quarter turn (π/2).
                    if ((mepTools.IsPipe(e) || mepTools.IsDuct(e)) == true)
                    {
                        rotationAngle = angle;
                    }
                    else
                    {
                        rotationAngle = angle + (Math.PI / 2);
                    }



                    #endregion


                        // Rotates about the vertical axis through the placement point, then writes
                        // the rod length with two invariant decimals in the same transaction.
                        ElementTransformUtils.RotateElement(RevitDoc, newInstance.Id, projectionLine, rotationAngle);
                        Parameters.GetParameter(newInstance, _hangerRodLengthParameter).SetValueString(rodLength.ToString("0.00",CultureInfo.InvariantCulture));
                    
                    transaction.Commit();
                }

                return newInstance;
        }
    }
}
