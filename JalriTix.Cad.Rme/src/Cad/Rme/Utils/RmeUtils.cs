/*
 * Helpers for Revit external commands. They delete elements by typed ids, find and sort levels,
 * look up family and family type ids, check the active view type, and ask the user to pick wall
 * points. They also map Revit's UI language to a locale code and select elements. UnitConversion
 * converts between Revit's internal feet and radians and metric units. Every method is static and
 * they share no state, so they can be called in any order; several show a message box or task
 * dialog as a side effect.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Result = Autodesk.Revit.UI.Result;
using System.Windows.Forms;
using JalriTix.Cad.Rme.UI;
using Belmevex.Tracker;
using Autodesk.Revit.DB.Structure;
using JalriTix.Mathematics.GeoLib;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.ApplicationServices;
using JalriTix.Localizator;
using System.Runtime.Remoting.Metadata.W3cXsd2001;

namespace JalriTix.Cad.Rme.Utils
{
    public class RmeUtils
    {
        /// <summary>
        /// Caption for the message boxes shown by the view-type checks below.
        /// </summary>
        internal const string m_WallCreator = "JalriTix Wallcreator";

        /// <summary>
        /// Asks for element ids in a dialog, then deletes them inside one transaction; cancelling
        /// the dialog returns Failed before the document is touched.
        /// </summary>
        public static Result EraseElementById(ExternalCommandData commandData)
        {
            var elementId = new GetIdDLG();
            if (elementId.ShowDialog() != DialogResult.OK)
            {
                return Result.Failed;
            }
            UIApplication uiApp = commandData.Application;
            UIDocument uiDoc = uiApp.ActiveUIDocument;
            Autodesk.Revit.ApplicationServices.Application app = uiApp.Application;
            Document doc = uiDoc.Document;
            using (Transaction transaction = new Transaction(doc))
            {
                transaction.Start("Try to delete objects");
                // The dialog text is split on commas, so "12,,34," yields "12", "", "34", "" and
                // the empty pieces are skipped by the check below.
                var idEle = elementId.MyId.Split(',');
                try
                {
                    foreach (var itemId in idEle)
                    {
                        if (string.IsNullOrEmpty(itemId))
                            continue;
                        // Convert.ToInt32 throws on text such as "abc" or on values beyond int
                        // range; that exception lands in the catch below.
                        var id = new ElementId(Convert.ToInt32(itemId));
                        doc.Delete(id);
                    }
                    transaction.Commit();
                }
                catch (Exception)
                {
                    // Any failure rolls back the whole transaction, so either every listed id is
                    // deleted or none is, and the method still reports Succeeded.
                    transaction.RollBack();
                }
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// Returns the levels of the document sorted by ascending elevation. Every collected
        /// element belongs to doc, so the IsLinked test keeps all of them when doc is a host
        /// document and none when doc is itself a linked document.
        /// </summary>
        public static List<Level> FindAndSortLevels(Document doc)
        {
            return new FilteredElementCollector(doc)
                        .WherePasses(new ElementClassFilter(typeof(Level), false))
                        .Cast<Level>()
                        .Where(x => x.Document.IsLinked == false)
                        .OrderBy(e => e.Elevation).ToList();
        }

        /// <summary>
        /// Fills only the ref arguments that are still null, taking levels in collector order
        /// rather than by elevation. For example, with levels A and B passed in as null, null, A
        /// becomes bottom and B becomes top. If B then sits lower, the two are swapped. Returns
        /// true only when both end up set, so a project with a single level gives false.
        /// </summary>
        private static bool GetBottomAndTopLevels(Document doc, ref Level levelBottom, ref Level levelTop)
        {
            foreach (Element element in GetElementsOfType(doc, typeof(Level), BuiltInCategory.OST_Levels))
            {
                if (levelBottom == null)
                {
                    levelBottom = element as Level;
                }
                else if (levelTop == null)
                {
                    levelTop = element as Level;
                }
                else
                {
                    break;
                }
            }
            if (levelBottom != null && levelTop != null && levelTop.Elevation < levelBottom.Elevation)
            {
                Level tmpLevel = levelTop;
                levelTop = levelBottom;
                levelBottom = tmpLevel;
            }
            return levelBottom != null && levelTop != null;
        }

        /// <summary>
        /// Adds both a category filter and a class filter, so an element must pass both; e.g.
        /// OST_Levels with typeof(Level) keeps only level elements.
        /// </summary>
        private static FilteredElementCollector GetElementsOfType(Document doc, Type type, BuiltInCategory builtInCategory)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfCategory(builtInCategory);
            collector.OfClass(type);
            return collector;
        }

        private static FilteredElementCollector GetFamilySymbols(Document doc, BuiltInCategory bic)
        {
            return GetElementsOfType(doc, typeof(FamilySymbol), bic);
        }

        /// <summary>
        /// Yields null when the category has no family symbols, because FirstElement returns null
        /// on an empty collector.
        /// </summary>
        private static FamilySymbol GetFirstFamilySymbol(Document doc, BuiltInCategory bic)
        {
            return GetFamilySymbols(doc, bic).FirstElement() as FamilySymbol;
        }

        /// <summary>
        /// Looks up a family by exact, case-sensitive name. returnType true returns the family's
        /// own id and false returns the id of its type named familySymbolName. A result of 0 means
        /// not found. A missing family is reported to the user only when a name was actually given.
        /// </summary>
        public static int GetElementId(bool returnType, string familyName, string familySymbolName, ObservableCollection<Family> familyCollection)
        {
            ElementId elementTypeId;

            Family family = familyCollection.FirstOrDefault(x => string.Equals(x.Name, familyName));
            elementTypeId = family?.Id;

            if (elementTypeId == null && familyName == null)
            {
                return 0;
            }
            else if (elementTypeId == null && familyName != null)
            {
                MessageBox.Show(TranslationProvider.GetTranslation(familyName + " - family name not found in the project"), "Hangers - Family Configurator", MessageBoxButtons.OK);
                return 0;
            }

            // id is not null(empty), therefore the family is in the project
            ISet<ElementId> familySymbolIds = family.GetFamilySymbolIds();
            ElementId familySymbolIdTemp = null;
            // check whether family type name is the same as the one in the textbox
            foreach (ElementId familySymbolId in familySymbolIds)
            {
                FamilySymbol familySymbol = family.Document.GetElement(familySymbolId) as FamilySymbol;
                if (familySymbol != null && familySymbol.Name == familySymbolName)
                {
                    familySymbolIdTemp = familySymbol.Id;
                    break;
                }
            }
            if (returnType)
            {
                return elementTypeId == null ? 0 : elementTypeId.IntegerValue;
            }
            else
            {
                return familySymbolIdTemp == null ? 0 : familySymbolIdTemp.IntegerValue;
            }
        }

        /// <summary>
        /// Returns true only for floor plan views. Otherwise it warns the user and sets res to
        /// Cancelled; on success res is left as the caller passed it.
        /// </summary>
        public static bool CheckForFloorPlan(ref Result res, UIDocument uidoc)
        {
            bool valid = false;
            if (uidoc.ActiveView.ViewType != ViewType.FloorPlan)
            {
                MessageBox.Show("Command is only allowed in floorplans!", m_WallCreator, MessageBoxButtons.OK);
                res = Result.Cancelled;
            }
            else
            {
                valid = true;
            }
            return valid;
        }

        /// <summary>
        /// Same pattern as CheckForFloorPlan, accepting only 3D views.
        /// </summary>
        internal static bool CheckFor3DView(ref Result res, UIDocument uidoc)
        {
            bool valid = false;
            if (uidoc.ActiveView.ViewType != ViewType.ThreeD)
            {
                MessageBox.Show("Command is only allowed in 3D Views!", m_WallCreator, MessageBoxButtons.OK);
                res = Result.Cancelled;
            }
            else
            {
                valid = true;
            }
            return valid;
        }

        /// <summary>
        /// Same pattern as CheckForFloorPlan, accepting only section views.
        /// </summary>
        public static bool CheckForSectionView(ref Result res, UIDocument uidoc)
        {
            bool valid = false;
            if (uidoc.ActiveView.ViewType != ViewType.Section)
            {
                MessageBox.Show("Command is only allowed in Sections!", m_WallCreator, MessageBoxButtons.OK);
                res = Result.Cancelled;
            }
            else
            {
                valid = true;
            }
            return valid;
        }

        /// <summary>
        /// Collects three picks in a fixed order: left end, right end, then a point on the opposite
        /// wall face for the width. The width pick also snaps to the nearest point on geometry. If
        /// the user presses ESC or any other exception occurs, all three outputs are null, so
        /// callers must check pt1 before using the points.
        /// </summary>
        public static void GetPointsForStraightBarrier(UIDocument uidoc, out XYZ pt1, out XYZ pt2, out XYZ ptwidth)
        {
            try
            {
                pt1 = uidoc.Selection.PickPoint(Autodesk.Revit.UI.Selection.ObjectSnapTypes.Endpoints | Autodesk.Revit.UI.Selection.ObjectSnapTypes.Intersections, "please pick left pt of wall");
                pt2 = uidoc.Selection.PickPoint(Autodesk.Revit.UI.Selection.ObjectSnapTypes.Endpoints | Autodesk.Revit.UI.Selection.ObjectSnapTypes.Intersections, "please pick right pt of wall");
                ptwidth = uidoc.Selection.PickPoint(Autodesk.Revit.UI.Selection.ObjectSnapTypes.Endpoints | Autodesk.Revit.UI.Selection.ObjectSnapTypes.Nearest | Autodesk.Revit.UI.Selection.ObjectSnapTypes.Intersections, "please pick width pt of other wallside");
            }
            catch
            {
                // Any unexpected error will translate into user doing ESC
                pt1 = null;
                pt2 = null;
                ptwidth = null;
                TaskDialog.Show("Abortion", "Selection has been aborted");
            }
        }

        /// <summary>
        /// Treats the point's coordinates as metres and converts each axis to feet, e.g. (1, 0, 2)
        /// becomes about (3.28084, 0, 6.56168).
        /// </summary>
        public static XYZ ConvertMM3DPointToXYZ(Point3D point)
        {
            return new XYZ(UnitConversion.ConvertFromMToFeet(point.X),
                UnitConversion.ConvertFromMToFeet(point.Y), UnitConversion.ConvertFromMToFeet(point.Z));
        }

        /// <summary>
        /// Two-point variant without a width pick; on abort both outputs are null.
        /// </summary>
        public static void GetPointsForStraightBarrier(UIDocument uidoc, out XYZ pt1, out XYZ pt2)
        {
            try
            {
                pt1 = uidoc.Selection.PickPoint(Autodesk.Revit.UI.Selection.ObjectSnapTypes.Endpoints | Autodesk.Revit.UI.Selection.ObjectSnapTypes.Intersections, "please pick left pt");
                pt2 = uidoc.Selection.PickPoint(Autodesk.Revit.UI.Selection.ObjectSnapTypes.Endpoints | Autodesk.Revit.UI.Selection.ObjectSnapTypes.Intersections, "please pick right pt");

            }
            catch
            {
                // Any unexpected error will translate into user doing ESC
                pt1 = null;
                pt2 = null;
                TaskDialog.Show("Abortion", "Selection has been aborted");
            }
        }

        /// <summary>
        /// Arc variant: left, middle and right points define the wall curve, followed by the width
        /// point. All four outputs are null after an abort.
        /// </summary>
        public static void GetPointsForCurvedBarrier(UIDocument uidoc, out XYZ pt1, out XYZ pt2, out XYZ pt3, out XYZ ptwidth)
        {
            try
            {
                pt1 = uidoc.Selection.PickPoint(Autodesk.Revit.UI.Selection.ObjectSnapTypes.Endpoints | Autodesk.Revit.UI.Selection.ObjectSnapTypes.Intersections, "please pick left pt of wall");
                pt2 = uidoc.Selection.PickPoint(Autodesk.Revit.UI.Selection.ObjectSnapTypes.Endpoints | Autodesk.Revit.UI.Selection.ObjectSnapTypes.Intersections, "please pick middle pt of wall");
                pt3 = uidoc.Selection.PickPoint(Autodesk.Revit.UI.Selection.ObjectSnapTypes.Endpoints | Autodesk.Revit.UI.Selection.ObjectSnapTypes.Intersections, "please pick right pt of wall");
                ptwidth = uidoc.Selection.PickPoint(Autodesk.Revit.UI.Selection.ObjectSnapTypes.Endpoints | Autodesk.Revit.UI.Selection.ObjectSnapTypes.Nearest | Autodesk.Revit.UI.Selection.ObjectSnapTypes.Intersections, "please pick width pt of other wallside");
            }
            catch
            {
                // Any unexpected error will translate into user doing ESC
                pt1 = null;
                pt2 = null;
                pt3 = null;
                ptwidth = null;
                TaskDialog.Show("Abortion", "Selection has been aborted");
            }
        }
        /// <summary>
        /// maps the revit language to a language code; unsupported languages return null and are reported
        /// </summary>
        /// <param name="langtype"></param>
        /// <returns></returns>
        public static string GetLanguageCode(LanguageType langtype, bool makeNoise = true)
        {
            // Stays null for the four listed Asian languages and for any LanguageType without a
            // case below; only a null code triggers the report.
            string sLanguagecode = null;
            switch (langtype)
            {
                case LanguageType.English_USA:
                    sLanguagecode = "en_US";
                    break;
                case LanguageType.German:
                    sLanguagecode = "de_DE";
                    break;
                case LanguageType.Spanish:
                    sLanguagecode = "es_ES";
                    break;
                case LanguageType.French:
                    sLanguagecode = "fr_FR";
                    break;
                case LanguageType.Italian:
                    sLanguagecode = "it_IT";
                    break;
                case LanguageType.Dutch:
                    sLanguagecode = "nl_NL";
                    break;
                case LanguageType.Chinese_Simplified:
                case LanguageType.Chinese_Traditional:
                case LanguageType.Japanese:
                case LanguageType.Korean:
                    break;
                case LanguageType.Russian:
                    sLanguagecode = "ru_RU";
                    break;
                case LanguageType.Czech:
                    sLanguagecode = "cz_CZ";
                    break;
                case LanguageType.Polish:
                    sLanguagecode = "pl_PL";
                    break;
                case LanguageType.Hungarian:
                    sLanguagecode = "hu_HU";
                    break;
                case LanguageType.Brazilian_Portuguese:
                    sLanguagecode = "pt_PT"; //PT-BR
                    break;
                case LanguageType.English_GB:
                    sLanguagecode = "en_GB";
                    break;
            }
            //in any error case - which should be avoidable - it does not make sense to continue -> sLanguagecode remains null & triggers error case 
            if (sLanguagecode == null)
            {
                DisplayWrongLanguage(langtype, makeNoise);
            }

            return sLanguagecode;
        }

        /// <summary>
        /// Replaces the current selection with this one element, shows it in the active view and
        /// redraws so the change is visible at once.
        /// </summary>
        public static void SelectElements(UIDocument activeUIDoc, Element elem)
        {
            ICollection<ElementId> ids = new List<ElementId>();
            ids.Add(elem.Id);

            // Highlight host object in project browser
            activeUIDoc.Selection.SetElementIds(ids);
            activeUIDoc.ShowElements(ids);
            activeUIDoc.RefreshActiveView();
        }

        #region private methods
        /// <summary>
        /// Shows the unsupported-language warning only when makeNoise is true; otherwise the null
        /// code is returned silently.
        /// </summary>
        private static void DisplayWrongLanguage(LanguageType t, bool makeNoise)
        {
            if (makeNoise)
            {
                MessageBox.Show(String.Format("You are using a none supported language of Revit : {0}.\nThe export will not find all informations and result in an incomplete file!\nPlease start your Revit with /language DEU!!", t.ToString()));
            }
        }

        /// <summary>
        /// Returns an empty collection for a null family rather than throwing. Ids whose element is
        /// not a FamilySymbol are added as null entries, and the order follows the family's id set.
        /// </summary>
        public static ObservableCollection<FamilySymbol> GetFamilySymbols(Family fam)
        {
            ObservableCollection<FamilySymbol> col = new ObservableCollection<FamilySymbol>();
            if (fam == null)
            {
                return col;
            }
            Document document = fam.Document;
            ISet<ElementId> idSet = fam.GetFamilySymbolIds();
            foreach (ElementId elementId in idSet)
            {
                Element elem = document.GetElement(elementId);
                col.Add(elem as FamilySymbol);
            }
            return col;
        }

        #endregion
    }

    /// <summary>
    /// implements unit conversions between different revit/non revit units (mainly from revits internal to SI/MKS)
    /// internally the api aplies feet and radiant.
    /// All conversions work both ways, back and forth!
    /// </summary>
    public static class UnitConversion
    {

        /// <summary>
        /// The rounded mm-to-feet factor is used on the way in while 304.8 is used on the way out.
        /// So 1000 mm becomes 3.28084 ft, which converts back to 1000.000032 mm rather than exactly
        /// 1000.
        /// </summary>
        private static readonly double m_mmToFeet = 0.00328084;        //0,0032808398950131234661784423534414
        private static readonly double m_feetToMM = 304.8;
        private static readonly double m_feetToM = 0.3048;

        private static readonly double m_cubicfeetToCubicM = 0.0283168466;
        private static readonly double m_cubicMToCubicFeet = 35.3146667;
        private static readonly double m_squareMToSquareFeet = 10.7639104;
        private static readonly double m_squareFeetToSquareMeter = 0.09290304;

        /// <summary>
        /// convert from mm to feet
        /// </summary>
        /// <param name="inputMM"></param>
        /// <returns></returns>
        public static double ConvertFromMMToFeet(double inputMM)
        {
            return inputMM * m_mmToFeet;
        }

        /// <summary>
        /// The input is taken as metres: it is scaled by 1000 to mm and then by the mm factor, e.g.
        /// 2 becomes 2000 × 0.00328084 = 6.56168 ft.
        /// </summary>
        public static double ConvertFromMToFeet(double inputMM)
        {
            return inputMM * 1000 * m_mmToFeet;
        }

        /// <summary>
        /// convert from feet to mm
        /// </summary>
        /// <param name="inputFeet"></param>
        /// <returns></returns>
        public static double ConvertFromFeetToMM(this double inputFeet)
        {
            return inputFeet * m_feetToMM;
        }

        /// <summary>
        /// 10 ft × 0.3048 gives 3.048 m.
        /// </summary>
        public static double ConvertFromFeetToM(double inputFeet)
        {
            return inputFeet * m_feetToM;
        }

        /// <summary>
        /// convert from rad to degree
        /// </summary>
        /// <param name="inputRadian"></param>
        /// <returns></returns>
        public static double RadToDegree(this double inputRadian)
        {
            return inputRadian * (180 / Math.PI);
        }

        /// <summary>
        /// convert from degree to rad
        /// </summary>
        /// <param name="inputDegree"></param>
        /// <returns></returns>
        public static double DegreeToRad(double inputDegree)
        {
            return inputDegree / (180 / Math.PI);
        }

        /// <summary>
        /// convert from cubicfeet to cubic m
        /// </summary>
        /// <param name="inputCubicFeet"></param>
        /// <returns></returns>
        public static double CubicFeetToCubicMeter(double inputCubicFeet)
        {
            return inputCubicFeet * m_cubicfeetToCubicM;
        }

        /// <summary>
        /// convert from cubicm to cubic feet
        /// </summary>
        /// <param name="inputCubicMeter"></param>
        /// <returns></returns>
        public static double CubicMeterToCubicFeet(double inputCubicMeter)
        {
            return inputCubicMeter * m_cubicMToCubicFeet;
        }

        /// <summary>
        /// convert from squarefeet to m2
        /// </summary>
        /// <param name="inputSquareFeet"></param>
        /// <returns></returns>
        public static double SquareFeetToSquareMeter(double inputSquareFeet)
        {
            return inputSquareFeet * m_squareFeetToSquareMeter;
        }

        /// <summary>
        /// convert from squareM to SquareFeet
        /// </summary>
        /// <param name="inputSquareMeter"></param>
        /// <returns></returns>
        public static double SquareMeterToSquareFeet(double inputSquareMeter)
        {
            return inputSquareMeter * m_squareMToSquareFeet;
        }
    }
}
