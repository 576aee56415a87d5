/*
 * Places a profile bar family instance at a dummy box origin, turns it toward the hangers'
 * direction, records its height and sizes its length from the family's lookup table. The family
 * type comes from the id stored in GlobalSettingsHangers. Placement, rotation and the length
 * update each run in their own transaction. The family document is opened between them, while no
 * transaction is open. Any exception is shown in a dialog and the instance created so far is still
 * returned, so a non-null result does not mean every step finished.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using JalriTix.Cad.Rme.LookupTables;
using JalriTix.Cad.Rme.Params;
using JalriTix.Cad.Rme.Utils;
using JalriTix.Localizator;
using g3;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace JalriTix.Cad.Rme.Hangers
{
    public class ProfileBarPlacement
    {
        /// <summary>
        /// Set by PlaceProfileBar from the placed instance; null before that or when the height
        /// parameter is missing.
        /// </summary>
        public string ProfileBarHeight { get; set; }
        public string DummyBoxLength { get; set; }
        public Document RevitDoc { get; set; }

        private const string _profileBarLookupTableName = "ALG_Montageschiene_CSV";
        private const string _profileBarLengthsColumn = "Profilschienenlaenge";
        private const string _profileBarHeightParameter = "ALG_Montageschiene_Hoehe";
        private const string _profileBarlaenge = "ALG_Montageschiene_Laenge";

        public ProfileBarPlacement(Document doc, string dummyBoxLength)
        {
            RevitDoc = doc;
            DummyBoxLength = dummyBoxLength;
        }

        public FamilyInstance PlaceProfileBar(XYZ location, Vector3d Xvector3D)
        {
            FamilyInstance fi = null;
            // A missing id, or one that is not a FamilySymbol, yields null and leads to the
            // configuration dialog instead of an exception.
            FamilySymbol profileBarFamilySymbol = RevitDoc.FindElementById(typeof(FamilySymbol), GlobalSettingsHangers.Instance.SelectedProfileBarFamilySymbolId) as FamilySymbol;
            try
            {
                if (profileBarFamilySymbol != null)
                {
                    // Vertical axis through the placement point, used as the rotation pivot.
                    Line axis = Line.CreateBound(new XYZ(location.X, location.Y, 0),
                        new XYZ(location.X, location.Y, 1));

                    // place the profile bar
                    using (Transaction t = new Transaction(RevitDoc))
                    {
                        t.Start("Profile bar placement");

                        profileBarFamilySymbol.ActivateSymbol();
                        fi = RevitDoc.Create.NewFamilyInstance(location, profileBarFamilySymbol, StructuralType.NonStructural);

                        RevitDoc.Regenerate();

                        t.Commit();
                    }

                    // rotate family to match hangers rotation
                    Vector3d xVec = new Vector3d(1, 0, 0);
                    // AngleR gives the angle in radians between global X and the given vector,
                    // from 0 to π; for example (0,1,0) gives π/2.
                    double angle = xVec.AngleR(Xvector3D);

                    if (fi != null)
                    {
                        using (Transaction t = new Transaction(RevitDoc))
                        {
                            t.Start("Profile bar rotation");

                            ElementTransformUtils.RotateElement(RevitDoc, fi.Id, axis,
                                angle);

                            t.Commit();
                        }

                        // fetch the computed height value for the vertical placement of the hangers
                        GetProfileBarHeight(fi);

                        // update profile bar length parameter
                        // fetch profile bars lengths from the lookup table
                        string profileBarTypeValue = fi.GetParameter(_profileBarLookupTableName).AsValueString();
                        // EditFamily opens the family document and needs no transaction open on
                        // RevitDoc, which is why it sits between the committed transactions.
                        var doc = RevitDoc.EditFamily(profileBarFamilySymbol.Family);
                        LookupManager lm = new LookupManager(doc, doc.OwnerFamily.Id);
                        // Rows are matched by the instance's lookup-table parameter value, and the
                        // lengths come from the length column.
                        var profileBarLengths = lm.GetValuesFromColumn(profileBarTypeValue,
                            _profileBarLengthsColumn);

                        // reference dummy box length
                        double dummyBoxlength;
                        // If the text does not parse, dummyBoxlength stays 0 and the first listed
                        // length is taken.
                        double.TryParse(DummyBoxLength, out dummyBoxlength);

                        // find the nearest up value
                        double value = 0;
                        // Takes the first length in table order that is not below the box length:
                        // with 500, 1000 and 1500 and a box of 800, value becomes 1000. If none is
                        // long enough, value stays 0 and the length parameter is left unchanged.
                        foreach (var item in profileBarLengths)
                        {
                            if (item >= dummyBoxlength)
                            {
                                value = item;
                                break;
                            }
                        }

                        // The family document is only needed for the lookup table.
                        doc.Close(false);

                        // set the value to the instance parameter value
                        IList<Parameter> parameters = fi.GetParameters(_profileBarlaenge);
                        if (value != 0 && parameters != null && parameters.Count > 0)
                        {
                            using (Transaction t = new Transaction(RevitDoc))
                            {
                                t.Start("Set profile bar length");

                                // Written as text with two decimals and a dot separator, so 1000
                                // becomes "1000.00", read in the document's display units.
                                parameters.FirstOrDefault().SetValueString(value.ToString("0.00", CultureInfo.InvariantCulture));

                                t.Commit();
                            }
                        }
                    }
                }
                else
                {
                    TaskDialog.Show("Hangers Profile Bar Placement", "The profile bar family could not be found, please be sure to setup configurations correctly.");
                }

            }
            catch (Exception e)
            {
                TaskDialog.Show("Hangers Placement", e.Message);
            }

            return fi;
        }

        /// <summary>
        /// Reads the height as formatted text so it can go straight to HangerPlacement; a missing
        /// parameter leaves ProfileBarHeight unchanged.
        /// </summary>
        private void GetProfileBarHeight(FamilyInstance profileBarInstance)
        {
            Parameter profileBarHeight = profileBarInstance.GetParameters(_profileBarHeightParameter).FirstOrDefault();
            if (profileBarHeight == null)
            {
                return;
            }

            ProfileBarHeight = profileBarHeight.AsValueString();
        }
    }
}
