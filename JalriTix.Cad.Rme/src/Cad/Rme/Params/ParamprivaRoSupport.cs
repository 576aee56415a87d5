using System;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.ApplicationServices;

using JalriTix.Cad.Mep.Manufacturer.Export;
using JalriTix.Cad.Rme.Utils;
using JalriTix.Mathematics.Units;
using System.Windows.Forms;
using JalriTix.Localizator;
using Autodesk.Revit.DB.Mechanical;
using JalriTix.Mathematics.GeoLib;

namespace JalriTix.Cad.Rme.Params
{
    /// <summary>
    /// Parameter File for JalriTix "ParaKlimax" Export
    /// </summary>
    public partial class ParamprivaRoSupport
    {
        #region Revit PARAMETER
        /// <summary>
        /// Max Length Parameter
        /// </summary>
        private const string m_intLengthName = "Int_Length";

        /// <summary>
        /// Type Parameter
        /// </summary>
        private const string m_intName = "Name";

        /// <summary>
        /// Symbol parameter of Family Instance
        /// </summary>
        private const string m_intSymbolName = "NameSymbol";

        /// <summary>
        /// Duct width parameter
        /// </summary>
        private const string m_width = "Width";

        /// <summary>
        /// Duct height parameter
        /// </summary>
        private const string m_height = "Height";

        /// <summary>
        /// Duct diameter parameter
        /// </summary>
        private const string m_diameter = "Diameter";

        /// <summary>
        /// Privaro shape parameter
        /// </summary>
        private const string m_intShape = "Int_ShapeType";

        /// <summary>
        /// Positionsnummer der VOB
        /// </summary>
        private const string m_intPositionNumber = "Int_PositionNumber";

        #endregion

        /// <summary>
        /// "Parameter" file for export to klimax lib
        /// </summary>
        /// <param name="element">Element of type <see cref="FamilyInstance"/> or <see cref="MEPCurve"/> </param>
        /// <param name="objMEP">MEP member in which the parameter should be documented</param>
        public static void GetPrivaRoInformation(object element, ref MEPMemberCollectionObject objMEP, SourceManufacturerEnum source)
        {

            // Anything that is not a Revit Element is silently skipped, leaving objMEP unchanged.
            Element elem = null;

            if (element is Element)
            {
                elem = (Element)(element);
            }
            else
            {
                return;
            }

            // Any exception aborts the remaining steps and goes on to the caller, which leaves the
            // partly filled objMEP out.

            // Common fields go first so that ProcessRMEPart and ProcessFABPart can overwrite
            // PartUniqueID and Handle with source-specific values.
            FillMEPData(objMEP, elem);

            if (source == SourceManufacturerEnum.RME)
            {
                ProcessRMEPart(objMEP, elem);
            }
            else if (source == SourceManufacturerEnum.FABTRAOL)
            {
                ProcessFABPart(objMEP, elem);
            }

            // All element parameters are appended last, after the source-specific fields.
            foreach (Parameter param in elem.Parameters)
            {
                Parameters.GetParameterInformation(param, elem.Document, ref objMEP, true);
            }
        }

        /// <summary>
        /// Hilfsmethode um Informationen zum Privaro Export für Revitbauteile zu sammeln
        /// </summary>
        /// <param name="objMEP">Objekt, zu dem die informationen gespeichert werden sollen</param>
        /// <param name="elem">Revit Element das als Variable übergeben wird</param>
        private static void ProcessRMEPart(MEPMemberCollectionObject objMEP, Element elem)
        {
            if (elem is Autodesk.Revit.DB.Mechanical.Duct || elem is FamilyInstance || elem is Autodesk.Revit.DB.Mechanical.FlexDuct)
            {
                if (elem is Autodesk.Revit.DB.Mechanical.Duct || elem is Autodesk.Revit.DB.Mechanical.FlexDuct)
                {
                    MEPCurve curve = elem as MEPCurve;
                    if (curve != null)
                    {
                        objMEP.AddMEPDataField(m_intName, curve.Name);

                        // -1 is not a valid profile type, so a curve with no connectors matches
                        // none of the branches below and gets no size fields.
                        ConnectorProfileType profileType = (ConnectorProfileType)(-1);

                        // Only the first connector's shape is used; a curve is assumed to have one
                        // profile along its length.
                        foreach (Connector con in curve.ConnectorManager.Connectors)
                        {
                            profileType = con.Shape;
                            break;
                        }

                        if (profileType == ConnectorProfileType.Rectangular)
                        {
                            objMEP.AddMEPDataField(m_width, UnitConversion.ConvertFromFeetToMM(curve.Width));
                            objMEP.AddMEPDataField(m_height, UnitConversion.ConvertFromFeetToMM(curve.Height));
                        }
                        else if (profileType == ConnectorProfileType.Round)
                        {
                            objMEP.AddMEPDataField(m_diameter, UnitConversion.ConvertFromFeetToMM(curve.Diameter));
                            // Only round ducts get an explicit shape field; rectangular ducts are
                            // written with width and height only.
                            objMEP.AddMEPDataField(m_intShape, ConnectorProfileType.Round.ToString());
                        }
                        else if (profileType == ConnectorProfileType.Oval)
                        {
                            // Oval ducts show a message for each element, so exporting many oval
                            // ducts opens one dialog per duct; their length is still written.
                            MessageBox.Show(TranslationProvider.GetTranslation("Oval ducts not supported!"));
                        }

                        AddLengthParameter(objMEP, curve);
                    }
                }
                else if (elem is FamilyInstance)
                {
                    FamilyInstance fam = (elem as FamilyInstance);
                    if (fam.MEPModel != null)
                    {
                        // Family name replaces the element name set in FillMEPData as the part
                        // identifier; instances without an MEPModel keep the element name.
                        objMEP.AddMEPDataField(m_intName, fam.Symbol.Family.Name.ToString());
                        objMEP.PartUniqueID = fam.Symbol.Family.Name.ToString();
                        objMEP.AddMEPDataField(m_intSymbolName, fam.Symbol.Name.ToString());
                    }
                }

                // Connectors are collected for ducts, flex ducts and MEP family instances alike.
                GetMEPConnectors(objMEP, elem);
            }
        }

        /// <summary>
        /// Helper Method for Fabrication items of PrivaRo Export
        /// </summary>
        /// <param name="objMEP">Object MEP to hold informations</param>
        /// <param name="elem">Current Element to Export information for</param>
        private static void ProcessFABPart(MEPMemberCollectionObject objMEP, Element elem)
        {
            if (elem is FabricationPart)
            {
                FabricationPart part = elem as FabricationPart;
                if (part != null)
                {
                    objMEP.AddMEPDataField(m_intName, part.Name);

                    // The fabrication item's custom id replaces the element name as part
                    // identifier, and the handle is set again from UniqueId.
                    objMEP.PartUniqueID = part.ItemCustomId.ToString();
                    objMEP.Handle = part.UniqueId.ToString();

                    foreach (FabricationDimensionDefinition def in part.GetDimensions())
                    {
                        if (def.UnitType == FabricationDimensionUnitType.Distance)
                        {
                            // Distance values are stored by Revit in feet and written as
                            // millimetres.
                            objMEP.AddMEPDataField(def.Name, new UnitFoot().ToMillimeters(part.GetDimensionValue(def)).ToString());
                        }
                        else if (def.UnitType == FabricationDimensionUnitType.Angular)
                        {
                            double rad = part.GetDimensionValue(def);
                            // Angles come in radians and are written as whole degrees, e.g. 1.5708
                            // rad gives 90.
                            objMEP.AddMEPDataField(def.Name, Math.Round(UnitConversion.RadToDegree(rad)).ToString());
                        }
                        else if (def.UnitType == FabricationDimensionUnitType.Geometry)
                        {
                            // Geometry values are written unconverted.
                            objMEP.AddMEPDataField(def.Name, part.GetDimensionValue(def).ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hilfsmethode um Informationen zum Privaro Export für die Verbindungsstücke der Bauteile zu sammeln
        /// </summary>
        /// <param name="objMEP">Objekt, zu dem die informationen in den Members gespeichert werden sollen</param>
        private static void GetMEPConnectors(MEPMemberCollectionObject objMEP, Element elem)
        {
            // Connector numbers run from 0 and count only HVAC connectors, so they stay contiguous
            // when other domains are skipped.
            int nr = 0;
            // GetConnectors returns null for elements that are neither MEP family instances nor
            // MEP curves; iterating it then throws and the caller's catch ends the export of that
            // element.
            ConnectorSet con = GetConnectors(elem);

            foreach (Connector connector in con)
            {
                if (connector.Domain == Domain.DomainHvac)
                {
                    MEPConnector objConnector = new MEPConnector();

                    objConnector.Number = nr;
                    objConnector.Device = IsDeviceConnector(connector);
                    objConnector.Fitlength = IsFitLength(connector);

                    if (connector.Shape == ConnectorProfileType.Rectangular)
                    {
                        objConnector.Height = UnitConversion.ConvertFromFeetToMM(connector.Height);
                        objConnector.Width = UnitConversion.ConvertFromFeetToMM(connector.Width);
                    }
                    else if (connector.Shape == ConnectorProfileType.Round)
                    {
                        // Connectors expose a radius, so the diameter is twice it before
                        // converting feet to millimetres.
                        objConnector.Diameter = UnitConversion.ConvertFromFeetToMM(connector.Radius * 2.0);
                    }

                    objMEP.Connectors.Add(objConnector);

                    nr++;
                }
            }
        }

        /// <summary>
        /// Hilfsmethode um die Revit Daten Informationen zu sammeln
        /// </summary>
        /// <param name="objMEP">Object of Type <see cref="MEPMemberCollectionObject"/></param>
        /// <param name="elem">Element of type <see cref="Element"/></param>
        private static void FillMEPData(MEPMemberCollectionObject objMEP, Element elem)
        {
            objMEP.Handle = elem.UniqueId;

            // Default part identifier, replaced later for family instances and fabrication parts.
            objMEP.PartUniqueID = elem.Name;

            objMEP.AddMEPDataField("cadFile", GetPathName(elem));
            objMEP.AddMEPDataField("property", GetProjectName(elem));
            objMEP.AddMEPDataField("building", GetBuildingName(elem));
            objMEP.AddMEPDataField("zone", GetZoneName(elem));
            objMEP.AddMEPDataField("space", GetSpaceName(elem));
            objMEP.AddMEPDataField("systemname", GetSystemname(elem));
            objMEP.AddMEPDataField("systemtype", GetSystemType(elem));
            objMEP.AddMEPDataField("level", GetLevel(elem));
            objMEP.AddMEPDataField(MEPMemberCollectionObject.InsulationThicknessName, GetInsulationThickness(elem));
            objMEP.AddMEPDataField(MEPMemberCollectionObject.InsulationTypeName, GetInsulationType(elem));
            objMEP.AddMEPDataField(m_intPositionNumber, GetPositionNumber(elem));
        }

        /// <summary>
        /// Gets position number of the element
        /// </summary>
        /// <param name="elem">element of Type <see cref="Element"/></param>
        /// <returns></returns>
        private static string GetPositionNumber(Autodesk.Revit.DB.Element elem)
        {
            try
            {
                // A missing type comments parameter throws on the null result and yields an empty
                // string.
                return elem.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_COMMENTS).AsString();
            }
            catch
            {

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets Thickness of parametric insulation
        /// </summary>
        /// <param name="elem">element of Type <see cref="Element"/></param>
        /// <returns></returns>
        private static double GetInsulationThickness(Element elem)
        {
            // Scans every duct insulation in the document for each element, so cost grows with the
            // number of insulations times exported elements.
            foreach (DuctInsulation insulation in new FilteredElementCollector(elem.Document).OfClass(typeof(DuctInsulation)).Cast<DuctInsulation>())
            {
                if (insulation.HostElementId == elem.Id)
                {
                    // Only the first insulation hosted by the element is used; no insulation gives
                    // 0.
                    return UnitConversion.ConvertFromFeetToMM(insulation.Thickness);
                }
            }

            return 0.0;
        }

        /// <summary>
        /// Gets insulation type of parametric insulation
        /// </summary>
        /// <param name="elem">element of type <see cref="Element"/></param>
        /// <returns></returns>
        private static string GetInsulationType(Element elem)
        {
            foreach (DuctInsulation insulation in new FilteredElementCollector(elem.Document).OfClass(typeof(DuctInsulation)).Cast<DuctInsulation>())
            {
                if (insulation.HostElementId == elem.Id)
                {
                    ElementId type = insulation.GetTypeId();
                    // Reads the shared parameter "privaRo_InsulationCode" from the insulation
                    // type; if it is missing, the result is null.
                    return (elem.Document.GetElement(type) as DuctInsulationType)?.LookupParameter("privaRo_InsulationCode")?.AsValueString();
                }
            }

            // "0" marks an uninsulated element.
            return "0";
        }

        /// <summary>
        /// Hilfsmethode um den Mep Member Collection Object eine Längen eigenschaft zu geben
        /// </summary>
        /// <param name="objMEP">Mep Object zu dem die Eigenschaft hinzugefügt werden soll</param>
        /// <param name="elem">Revit Bauteil</param>
        private static void AddLengthParameter(MEPMemberCollectionObject objMEP, Element elem)
        {
            // The length parameter is found by its display name, which depends on the Revit UI
            // language; any other language reads the built-in curve length parameter.
            double revitValue = 1000.0;

            // First throws if no parameter has the expected name, which ends the export of that
            // element.
            if (elem.Document.Application.Language == LanguageType.German)
                revitValue = elem.GetOrderedParameters().First(test => test.Definition.Name == "Länge").AsDouble();
            else if (elem.Document.Application.Language == LanguageType.English_USA)
                revitValue = elem.GetOrderedParameters().First(test => test.Definition.Name == "Length").AsDouble();
            else if (elem.Document.Application.Language == LanguageType.French)
                revitValue = elem.GetOrderedParameters().First(test => test.Definition.Name == "Longueur").AsDouble();
            else if (elem.Document.Application.Language == LanguageType.Italian)
                revitValue = elem.GetOrderedParameters().First(test => test.Definition.Name == "Lunghezza").AsDouble();
            else if (elem.Document.Application.Language == LanguageType.English_GB)
                revitValue = elem.GetOrderedParameters().First(test => test.Definition.Name == "Length").AsDouble();
            else
                revitValue = elem.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH).AsDouble();

            //Zwingend notwendig
            revitValue = UnitConversion.ConvertFromFeetToMM(revitValue);

            // Length is written in whole millimetres, e.g. 3.2808 ft gives 1000.
            objMEP.AddMEPDataField(m_intLengthName, Math.Round(revitValue, 0));
        }

        /// <summary>
        /// Gets Path of <see cref="Element"/>
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        static private string GetPathName(Element elem)
        {
            return elem.Document.PathName;
        }

        /// <summary>
        /// Hilfsmethode um den Level Namen des Bauteils zu finden
        /// </summary>
        /// <param name="elem">Revit bauteil für das der Level gesucht werden soll</param>
        /// <returns>Name des Levels</returns>
        static private string GetLevel(Element elem)
        {
            // "NN" is written when no level can be found.
            string result = "NN";

            // For family instance MEP elements, the
            // Level parameter provides the level.

            if (elem is FamilyInstance)
            {
                FamilyInstance inst = elem as FamilyInstance;

                Level l = inst.Document.GetElement(inst.LevelId) as Level;
                if (l != null)
                {
                    result = l.Name;
                }
            }
            else if (elem is MEPCurve)
            {
                Level l = (elem as MEPCurve).ReferenceLevel;
                if (l != null)
                {
                    result = l.Name;
                }
            }
            return result;
        }

        /// <summary>
        /// Hilfsmehtode um den Revit Typ Namen eines Bautsteins zu finden
        /// </summary>
        /// <param name="elem">Revit Bauteil für das der Typ gesucht werden soll</param>
        /// <returns>Revit Systemtyp des bauteil als string</returns>
        private static string GetSystemType(Element elem)
        {
            string result = string.Empty;

            if (elem is FamilyInstance)
            {
                MEPModel model = (elem as FamilyInstance).MEPModel;
                if (model != null && model.ConnectorManager != null)
                {
                    foreach (Connector connector in model.ConnectorManager.Connectors)
                    {
                        if (connector.MEPSystem != null)
                        {
                            // The system type comes from the first connector that belongs to a
                            // system.
                            result = GetSystemTypeName(elem, connector.MEPSystem.GetTypeId());
                            break;
                        }
                    }
                }
            }
            else if (elem is MEPCurve)
            {
                MEPSystem system = (elem as MEPCurve).MEPSystem;
                if (system != null)
                {
                    result = GetSystemTypeName(elem, system.GetTypeId());
                }
            }
            return result;
        }

        /// <summary>
        /// Hilfsmethode um einen Revit Systemnamen zu bekommen
        /// </summary>
        /// <param name="elem">Revit Bauteil für welches der Systemname ermittelt werden soll</param>
        /// <returns>Systemname des Bauteils</returns>
        private static string GetSystemname(Element elem)
        {
            string result = string.Empty;

            if (elem is FamilyInstance)
            {
                MEPModel model = (elem as FamilyInstance).MEPModel;
                if (model != null && model.ConnectorManager != null)
                {
                    foreach (Connector connector in model.ConnectorManager.Connectors)
                    {
                        // Unlike GetSystemType, only the first connector is looked at, even if it
                        // has no system; the result may then be null.
                        result = connector.MEPSystem?.Name;
                        break;
                    }
                }
            }
            else if (elem is MEPCurve)
            {
                result = (elem as MEPCurve).MEPSystem?.Name;
            }

            return result;
        }

        /// <summary>
        /// Hilfsmethode um zu prüfen ob connector FitLength Parameter sich auf true gesetzt hat
        /// </summary>
        /// <param name="con">Der zu prüfende Connector</param>
        /// <returns>True wenn der Parameter gesetzt ist</returns>
        private static bool IsFitLength(Connector con)
        {
            // Always false, so every exported connector has Fitlength false.
            return false;
        }

        /// <summary>
        /// Hilfsmethode um zu prüfen ob Connector zu Device gehört
        /// </summary>
        /// <param name="con">Der zu prüfende Connector</param>
        /// <returns>True wenn der Parameter gesetzt ist</returns>
        private static bool IsDeviceConnector(Connector con)
        {
            // Always false, so every exported connector has Device false.
            return false;
        }

        /// <summary>
        /// Hilfsmethode um die Connectoren zu sammeln
        /// </summary>
        /// <param name="elem">Element von dem der Connectorsatz abgefragt werden soll</param>
        /// <returns>Connectorsatz</returns>
        private static ConnectorSet GetConnectors(Element elem)
        {
            ConnectorSet result = null;

            if (elem is FamilyInstance)
            {
                MEPModel model = (elem as FamilyInstance).MEPModel;
                if (model != null && model.ConnectorManager != null)
                {
                    result = model.ConnectorManager.Connectors;
                }
            }
            else if (elem is MEPCurve)
            {
                result = (elem as MEPCurve).ConnectorManager.Connectors;
            }
            return result;
        }

        /// <summary>
        /// Hilfsmethode um einen Projektnamen zu finden
        /// </summary>
        /// <param name="element">Revit Bauteil für welches der Projektname gesucht werden soll</param>
        /// <returns>Projektname als string</returns>
        private static string GetProjectName(Element element)
        {
            return element.Document.ProjectInformation.Name;
        }

        /// <summary>
        /// Hilfsmethode um einen Spacenamen zu bekommen
        /// </summary>
        /// <param name="element">Revit Element für welches der Spacename gesucht werden soll</param>
        /// <returns>Spacename als string</returns>
        private static string GetSpaceName(Element element)
        {
            // "NN1" means neither a space nor a named room contains the element's location.
            string result = "NN1";

            XYZ location = null;

            if (element.Location is LocationPoint)
            {
                var locPt = element.Location as LocationPoint;
                if (locPt != null)
                {
                    try
                    {
                        location = locPt.Point;
                        FindSpaceOrRoomName(element, ref result, location);
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            else if (element.Location is LocationCurve)
            {
                var locCurv = element.Location as LocationCurve;
                if (locCurv != null)
                {
                    try
                    {
                        // Curve elements are located at the midpoint of their end points, e.g.
                        // ends at x 0 and x 10 give x 5.
                        location = (locCurv.Curve.GetEndPoint(0) + locCurv.Curve.GetEndPoint(1)) / 2.0;
                        FindSpaceOrRoomName(element, ref result, location);
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            return result;
        }

        private static void FindSpaceOrRoomName(Element element, ref string result, XYZ location)
        {
            // Every space is tested and the last containing one wins.
            foreach (var space in BuildingCoder.Util.GetElementsOfType(element.Document, typeof(Autodesk.Revit.DB.SpatialElement), BuiltInCategory.OST_MEPSpaces))
            {
                var sp = space as Autodesk.Revit.DB.Mechanical.Space;
                // Elements without a Space cast throw here; GetSpaceName catches this and keeps
                // the value reached so far.
                if (sp.IsPointInSpace(location))
                {
                    result = string.IsNullOrEmpty(sp.Name) ? "NN1" : sp.Name;
                }
            }

            // Wenn kein Space gefunden wurde, ggf. auch nach raum suchen, da hier auch evtl. schon Namen vorhanden sind. 
            if (result == "NN1")
            {
                foreach (var space in BuildingCoder.Util.GetElementsOfType(element.Document, typeof(Autodesk.Revit.DB.SpatialElement), BuiltInCategory.OST_Rooms))
                {
                    var sp = space as Autodesk.Revit.DB.Architecture.Room;
                    if (sp.IsPointInRoom(location))
                    {
                        // A room with an empty name leaves the current value in place.
                        result = string.IsNullOrEmpty(sp.Name) ? result : sp.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Hilfsmethode um den Namen des Gebäudes herauszugeben
        /// </summary>
        /// <param name="element">Revit Element für welches der Gebäudename gesucht werden soll</param>
        /// <returns>Gebäudename als string</returns>
        private static string GetBuildingName(Element element)
        {
            return element.Document.ProjectInformation.BuildingName;
        }

        
        /// <summary>
        /// Zone nicht verwedet.
        /// </summary>
        private static string GetZoneName(Element element)
        {
            // This fixed text is written into every exported "zone" field.
            return "Not implemented";
        }
    }
}
