/*
 * Exports pipe and fabrication-pipe elements as prefabrication records, and lets the user choose a
 * prefab job and write it onto selected elements. ExportPrefabInfo asks for a folder and converts
 * each element with PipeToComponent. That method reads lengths, diameter, system, material and the
 * two connected fittings, then writes derived values back into shared parameters; the records go
 * to an Excel file and a JSON file beside it. CreateOrSelectPrefabJobs shows the job window,
 * merges the edited jobs, lets the user pick elements and writes the job name onto them. The
 * static fields are shared between calls, so the log path and error text depend on
 * ExportPrefabInfo running first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI.Selection;

using Serilog.Events;

using JalriTix.Utils;
using JalriTix.Excel.OpenXML;
using JalriTix.Localizator;

using Belmevex.Tracker;

using JalriTix.Cad.Rme.Params;
using JalriTix.Cad.Rme.Utils;

namespace JalriTix.Cad.Rme.MEP.Vob.Prefabrication
{
	public class PrefabricationHandler
	{
		/// <summary>
		/// Fitting lookups resolve connected element IDs through this document; both
		/// ExportPrefabInfo and every PipeToComponent call overwrite it.
		/// </summary>
		private static Document _doc;
		/// <summary>
		/// Folder chosen in the export dialog; together with _initTime it forms the log file path
		/// "VOB_Export_&lt;time&gt;.log" used by the helpers.
		/// </summary>
		private static string _outputPath = "";
		/// <summary>
		/// The current time as text, with slashes and colons replaced by underscores so it can be
		/// part of a file name.
		/// </summary>
		private static string _initTime = "";
		/// <summary>
		/// Collects skipped element IDs and exception messages from conversion; it is reset at the
		/// start of each confirmed export.
		/// </summary>
		private static string _errorMessage = "";
		/// <summary>
		/// Returns Cancelled if the folder dialog is not confirmed, and Failed if writing the files
		/// throws. Elements that fail conversion are skipped and reported instead of failing the
		/// export.
		/// </summary>
		public static Result ExportPrefabInfo(ExternalCommandData cmdData, IList<Element> Pipes, ILogManager logService)
		{
			_doc = cmdData.Application.ActiveUIDocument.Document;
			_initTime = DateTime.Now.ToString().Replace("/", "_").Replace(":", "_");

			FolderBrowserDialog folderBrowserDialog1 = new FolderBrowserDialog
			{
				Description = "Please select path to save your file.",
				ShowNewFolderButton = true,
			};

			if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
			{
				List<Component> componentList = new List<Component>();
				_outputPath = folderBrowserDialog1.SelectedPath;
				_errorMessage = "";
				try
				{
					// Each conversion opens its own transactions to write parameters, so the model
					// is already changed even if the file export fails later.
					foreach (Element pipe in Pipes.ToList())
					{
						Component comp = PipeToComponent(cmdData.Application.ActiveUIDocument.Document, pipe);
						if (comp != null)
						{
							componentList.Add(comp);
						}
						else
						{
							// PipeToComponent also appends exception text to _errorMessage, so a
							// failing element can show up here twice.
							_errorMessage += string.Format(" {0} could'nt be added. Skipping.", pipe.Id.IntegerValue);
						}
					}
					// The combined message is shown once, and the remaining components are still
					// exported.
					if (!string.IsNullOrEmpty(_errorMessage))
					{
						MessageBox.Show(_errorMessage);
					}

					var prefabExcel = new PrefabExcelGenerator<Component>(_outputPath);
					prefabExcel.CreateExcelFile(componentList, PrefabricationJobs.Instance.SelectedPrefabJob);
					// The JSON path reuses the Excel file name, so it must follow CreateExcelFile,
					// which sets FilePathGenerated.
					PrefabModelHandler.WritePrefabModelToJson(componentList, Path.ChangeExtension(prefabExcel.FilePathGenerated, ".json"));

					// Counts the converted components, not the input elements.
					logService.Log($"{componentList.Count} pipes has been exported by prefabrication exporter", LogEventLevel.Information);
					MessageBox.Show("Excel export completed.\n " + _outputPath);
				}
				catch (Exception ex)
				{
					logService.Log("Excel export failed " + ex.Message, LogEventLevel.Error);
					MessageBox.Show("Excel export failed. \n\n" + ex.Message);
					return Result.Failed;
				}
			}
			else
			{
				MessageBox.Show("Excel export canceled.");
				logService.Log("Excel export canceled", LogEventLevel.Information);
				return Result.Cancelled;
			}
			return Result.Succeeded;
		}
		/// <summary>
		/// The window only lists jobs of the requested type, pipes or ducts. Elements are picked
		/// with the matching filter and receive the job selected in the window.
		/// </summary>
		public static Result CreateOrSelectPrefabJobs(bool isPrefabJobConfiguration, bool isPipesConfiguration, UIDocument uiDoc)
		{
			var prefabJobsDlg = new PrefabJobsWindow(isPrefabJobConfiguration);
			prefabJobsDlg.ConfigurationType = isPipesConfiguration ? PrefabJobType.Pipes : PrefabJobType.Ducts;
			prefabJobsDlg.PrefabJobs = CollectionUtils.Convert(PrefabricationJobs.Instance.PrefabJobs
				.Where(j => j.PrefabJobConfigType == prefabJobsDlg.ConfigurationType));
			var output = prefabJobsDlg.ShowDialog();
			// HasValue alone does not mean the dialog was confirmed; IsProcessDone decides whether
			// jobs are assigned.
			if (output.HasValue && prefabJobsDlg.IsProcessDone)
			{
				// Union merges the dialog's job list into the global list, dropping jobs equal to
				// existing ones under the jobs' own equality.
				PrefabricationJobs.Instance.PrefabJobs = CollectionUtils.Convert(PrefabricationJobs.Instance.PrefabJobs.Union(prefabJobsDlg.PrefabJobs));
				var selectedElements = new List<Reference>();
				if (isPipesConfiguration)
				{
					var prefabPipeSelFilter = new SelectionMEP.PrefabPipeSelectionFilter();
					selectedElements = GetSelectedElementsForPrefab(uiDoc, prefabPipeSelFilter);
				}
				else
				{
					var privaroSelFilter = new SelectionMEP.PrivaRoCompleteSelectionFilter();
					selectedElements = GetSelectedElementsForPrivaRo(uiDoc, privaroSelFilter);
				}

				// An empty pick, including one cancelled with Escape, writes no parameters.
				if (selectedElements.Count == 0)
				{
					return Result.Cancelled;
				}
				SetPrefabJobParameters(uiDoc.Document, UtilRvt.ConvertReferencesToElements(uiDoc.Document, selectedElements));
				MessageBox.Show($"The job -{PrefabricationJobs.Instance.SelectedPrefabJob}- is assigned to the selected {selectedElements.Count} elements.");
				return Result.Succeeded;
			}
			// Jobs edited in the dialog are merged in on this path as well, so they are kept even
			// when nothing is assigned.
			PrefabricationJobs.Instance.PrefabJobs = CollectionUtils.Convert(PrefabricationJobs.Instance.PrefabJobs.Union(prefabJobsDlg.PrefabJobs));
			return Result.Cancelled;
		}
		/// <summary>
		/// Only shows the job window. Unlike CreateOrSelectPrefabJobs it neither merges the job
		/// list back nor selects elements.
		/// </summary>
		public static Result SelectPrefabJobForExport(bool isPrefabJobConfiguration, bool isPipesConfiguration)
		{
			var prefabJobsDlg = new PrefabJobsWindow(isPrefabJobConfiguration);
			prefabJobsDlg.ConfigurationType = isPipesConfiguration ? PrefabJobType.Pipes : PrefabJobType.Ducts;
			prefabJobsDlg.PrefabJobs = CollectionUtils.Convert(PrefabricationJobs.Instance.PrefabJobs
				.Where(j => j.PrefabJobConfigType == prefabJobsDlg.ConfigurationType));
			var output = prefabJobsDlg.ShowDialog();
			if (output.HasValue && prefabJobsDlg.IsProcessDone)
			{
				return Result.Succeeded;
			}
			return Result.Cancelled;
		}
		/// <summary>
		/// The initial selection passed to PickObjects is the current preselection plus the
		/// elements already carrying the selected job. The user starts from those and can add or
		/// remove elements. Escape yields an empty list.
		/// </summary>
		public static List<Reference> GetSelectedElementsForPrefab(UIDocument uiDoc, SelectionMEP.PrefabPipeSelectionFilter selFilter)
		{
			try
			{
				var exPreSelList = UtilRvt.GetPreselection(uiDoc);
				var prefabJobList = UtilRvt.ConvertElementIdsToReferences(uiDoc.Document, UtilRvt.GetElementsForSelectedPrefabJob(uiDoc.Document, true));
				exPreSelList = exPreSelList.Union(prefabJobList).ToList();
				return uiDoc.Selection.PickObjects(ObjectType.Element, selFilter, TranslationProvider.GetTranslation("Please select the elements for the prefabrication"), exPreSelList).ToList();
			}
			catch (Autodesk.Revit.Exceptions.OperationCanceledException)
			{
				return new List<Reference>();
			}
		}
		/// <summary>
		/// No initial selection is passed here, unlike the prefab and privaRo pickers.
		/// </summary>
		public static List<Reference> GetSelectedFabricationPipeworkElements(UIDocument uiDoc, SelectionMEP.FabricationPipeworkFilter selFilter)
		{
			try
			{
				return uiDoc.Selection.PickObjects(ObjectType.Element, selFilter, TranslationProvider.GetTranslation("Please select the Fabrication Pipework Elements")).ToList();
			}
			catch (Autodesk.Revit.Exceptions.OperationCanceledException)
			{
				return new List<Reference>();
			}
		}
		/// <summary>
		/// No selection filter is given, so any element can be picked.
		/// </summary>
		public static List<Reference> GetSelectedGenericDummyBox(UIDocument uiDoc)
		{
			try
			{
				return uiDoc.Selection.PickObjects(ObjectType.Element, TranslationProvider.GetTranslation("Please select the Generic Doummy Box")).ToList();
			}
			catch (Autodesk.Revit.Exceptions.OperationCanceledException)
			{
				return new List<Reference>();
			}
		}
		/// <summary>
		/// Same flow as GetSelectedElementsForPrefab, but the job lookup is called with false and
		/// the privaRo filter is used.
		/// </summary>
		public static List<Reference> GetSelectedElementsForPrivaRo(UIDocument uiDoc, SelectionMEP.PrivaRoCompleteSelectionFilter selFilter)
		{
			try
			{
				var exPreSelList = UtilRvt.GetPreselection(uiDoc);
				var prefabJobList = UtilRvt.ConvertElementIdsToReferences(uiDoc.Document, UtilRvt.GetElementsForSelectedPrefabJob(uiDoc.Document, false));
				exPreSelList = exPreSelList.Union(prefabJobList).ToList();
				return uiDoc.Selection.PickObjects(ObjectType.Element, selFilter, TranslationProvider.GetTranslation("Please select the elements for the privaRo prefabrication"), exPreSelList).ToList();
			}
			catch (Autodesk.Revit.Exceptions.OperationCanceledException)
			{
				return new List<Reference>();
			}
		}
		/// <summary>
		/// Elements without the job parameter are skipped. Each write uses its own transaction, so
		/// N elements give N separate transactions.
		/// </summary>
		public static void SetPrefabJobParameters(Document doc, List<Element> selectedElements)
		{
			if (selectedElements.Count == 0)
			{
				return;
			}
			foreach (var curEle in selectedElements)
			{
				var jobParameter = curEle.get_Parameter(SharedParams.m_prefabJobGuid);
				if (jobParameter == null)
				{
					continue;
				}
				// Overwritten for every element that has the parameter, so it ends up holding the
				// last one's ID. It is set even when nothing is written.
				PrefabricationJobs.Instance.PrefabJobParameterId = jobParameter.Id ;
				// Writes only when the parameter is named "ALG_PrefabJob" and a non-blank job is
				// selected.
				if (jobParameter != null && jobParameter.Definition.Name == "ALG_PrefabJob" && !string.IsNullOrWhiteSpace(PrefabricationJobs.Instance.SelectedPrefabJob))
				{
					using (var transaction = new Transaction(doc))
					{
						transaction.Start("Writing prefab job");
						jobParameter.Set(PrefabricationJobs.Instance.SelectedPrefabJob);
						transaction.Commit();
					}
				}
			}
		}
		/// <summary>
		/// Returns instances whose value of the given parameter equals the selected job and that
		/// also pass secondFilter. A null parameter gives an empty list.
		/// </summary>
		public static List<Element> GetPrefabJobWrittenElements(Document doc, ElementFilter secondFilter, Parameter prefabJobParameter)
		{
			IList<Element> elementList = new List<Element>();
			if (prefabJobParameter == null)
			{
				return elementList.ToList();
			}
			var paramValueProvider = new ParameterValueProvider(prefabJobParameter.Id);
			var stringFilterRu = new FilterStringEquals();
			// The final true makes the string comparison case-sensitive.
			var paramFilter = new ElementParameterFilter(new FilterStringRule(paramValueProvider, stringFilterRu, PrefabricationJobs.Instance.SelectedPrefabJob, true));
			var fec = new FilteredElementCollector(doc);
			fec.WherePasses(paramFilter);
			fec.WherePasses(secondFilter);
			elementList = fec.WhereElementIsNotElementType().ToElements();
			return elementList.ToList();
		}

		/// <summary>
		/// Common fields are filled first, then type-specific ones for a Pipe or a fabrication
		/// pipe. Any other element returns null, which the caller reports as skipped. Exceptions
		/// are added to _errorMessage and also return null. The two parameter write-backs run in
		/// their own transactions, so this must be called while no transaction is open.
		/// </summary>
		public static Component PipeToComponent(Document doc, Element elem)
		{
			// The fitting helpers read _doc, so it has to point at this element's document before
			// they run.
			_doc = doc;
			try
			{
				var element = new Component();
				element.Typ = elem.Name;
				element.PrefabJob = PrefabricationJobs.Instance.SelectedPrefabJob;
				element.RevitId = elem.UniqueId;
				element.PositionNumber = GetPositionNumber(elem); 
				element.Comment = GetComment(elem);
				{
					if (elem is Pipe pipe)
					{
						if (pipe != null)
						{
							element.ModelLength = pipe.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH).AsDouble().ConvertFromFeetToMM();
						}
						GetConnectedFittingsForPipe(elem, element);
						element.System = GetSystemName(elem);
						element.Material = GetMaterial(elem);
						// GetVobLengthPipe rethrows when ALG_VOBLength is missing, so the pipe is
						// skipped. Convert.ToInt32 rounds halves to even: 1234.5 becomes 1234.
						element.VOBLength = Convert.ToInt32(GetVobLengthPipe(elem));
						element.NominalDiameter = Convert.ToInt32(GetNominalDiameter(elem));

					}
					else if (elem is FabricationPart fabPart)
					{
						// Only parts accepted by IsFabricationPipe are converted. Their VOB, model
						// and prefab lengths are all the routed length in mm, rounded to an
						// integer.
						if (IsFabricationPipe(fabPart))
						{
							element.VOBLength = GetPipeLengthFAB(elem);
							element.ModelLength = GetPipeLengthFAB(elem);
							element.PrefabLength = GetPipeLengthFAB(elem);
							element.NominalDiameter = Convert.ToInt32(GetNominalDiameterFAB(elem));
							element.System = GetSystemNameFAB(elem);
							element.Material = GetMaterialFAB(elem);
							GetConnectedFittingsForFABPipe(elem, element);
						}
						else
						{
							element = null;
							return element;
						}
					}
					else
					{
						element = null;
						return element;
					}
				}

				// The write-backs come last because the Formteil text uses the fitting names and
				// positions filled above.
				SetPrefabLengthParams(elem, element);
				SetFittingParams(elem, element);
				return element;
			}
			catch (Exception ex)
			{
				_errorMessage += ex.Message + "\n";
				return null;
			}
		}
		private static int GetPipeLengthFAB(Element elem)
		{
			return Convert.ToInt32(GetVobLengthFABPipe(elem));
		}
		/// <summary>
		/// The first connected ID fills slot 1 and every later one fills slot 2, so a third
		/// connection overwrites the second. The counter still advances when an element throws, so
		/// a failure on the first neighbour leaves slot 1 empty.
		/// </summary>
		private static void GetConnectedFittingsForFABPipe(Element elem, Component component)
		{
			int fittingCounter = 1;
			foreach (ElementId elementId in MepUtils.GetConnectedElementIds(elem))
			{
				try
				{
					var conElement = _doc.GetElement(elementId);
					var cuFittingName = GetFamilyNameFAB(conElement);
					if (!string.IsNullOrEmpty(cuFittingName))
					{
						if (fittingCounter == 1)
						{
							component.PipeFitting1 = cuFittingName;
						}
						else
						{
							component.PipeFitting2 = cuFittingName;
						}
					}
					if (fittingCounter == 1)
					{
						component.POSFT1 = GetPositionNumber(conElement);
					}
					else
					{
						component.POSFT2 = GetPositionNumber(conElement);
					}
				}
				catch (Exception)
				{

				}
				fittingCounter++;
			}
		}
		/// <summary>
		/// Scans the parameters for the built-in fabrication material and returns "NA" when none is
		/// found; the same scan pattern serves the next four lookups.
		/// </summary>
		private static string GetMaterialFAB(Element elem)
		{
			var output = "NA";
			foreach (Parameter param in elem.Parameters)
			{
				if (param.Definition is InternalDefinition id && id.BuiltInParameter == BuiltInParameter.FABRICATION_PART_MATERIAL)
				{
					output = param.AsString();
					break;
				}
			}
			return output;
		}
		/// <summary>
		/// Returns the family-and-type display string, or "NA" when the parameter is absent.
		/// </summary>
		private static string GetFamilyNameFAB(Element elem)
		{
			var output = "NA";
			foreach (Parameter param in elem.Parameters)
			{
				if (param.Definition is InternalDefinition id && id.BuiltInParameter == BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM)
				{
					output = param.AsValueString();
					break;
				}
			}
			return output;
		}
		private static string GetSystemNameFAB(Element elem)
		{
			var output = "NA";
			foreach (Parameter param in elem.Parameters)
			{
				if (param.Definition is InternalDefinition id && id.BuiltInParameter == BuiltInParameter.FABRICATION_SERVICE)
				{
					output = param.AsString();
					break;
				}
			}
			return output;
		}
		/// <summary>
		/// The millimetre value is rounded to three decimals; it is 0 if the parameter is absent.
		/// </summary>
		private static double GetNominalDiameterFAB(Element elem)
		{
			double nominalDiameter = 0;
			foreach (Parameter param in elem.Parameters)
			{
				if (param.Definition is InternalDefinition id && id.BuiltInParameter == BuiltInParameter.FABRICATION_PART_NOMINAL_DIAMETER_ACTUAL)
				{
					nominalDiameter = Math.Round((param.AsDouble()).ConvertFromFeetToMM(), 3);
					break;
				}
			}
			return nominalDiameter;
		}
		/// <summary>
		/// Uses the routed length, converted to mm and rounded to three decimals; it is 0 if
		/// absent.
		/// </summary>
		private static double GetVobLengthFABPipe(Element elem)
		{
			double vobLength = 0;
			foreach (Parameter param in elem.Parameters)
			{
				if (param.Definition is InternalDefinition id && id.BuiltInParameter == BuiltInParameter.FABRICATION_PART_ROUTED_LENGTH)
				{
					vobLength = Math.Round((param.AsDouble()).ConvertFromFeetToMM(), 3);
					break;
				}
			}
			return vobLength;
		}
		/// <summary>
		/// Returns false for an empty alias. Otherwise it is true only when the first category
		/// parameter's display string is exactly "2041".
		/// </summary>
		private static bool IsFabricationPipe(FabricationPart fabPipe)
		{
			var output = false;
			if (string.IsNullOrEmpty(fabPipe.Alias))
			{
				return output;
			}
			foreach (Parameter param in fabPipe.Parameters)
			{
				if (param.Definition is InternalDefinition id && id.BuiltInParameter == BuiltInParameter.FABRICATION_PART_CATEGORY)
				{
					if (param.AsValueString() == "2041")
					{
						output = true;
					}
					break;
				}
			}
			return output;
		}
		/// <summary>
		/// Piping-system entries are skipped but still advance the counter, so if the system comes
		/// first, the only fitting lands in slot 2. A neighbour that is not a FamilyInstance throws
		/// and is silently ignored. Fitting names read "Family &amp;&amp; Type".
		/// </summary>
		private static void GetConnectedFittingsForPipe(Element elem, Component component)
		{
			int fittingCounter = 1;
			var elementIdSet = MepUtils.GetConnectedElementIds(elem);
			foreach (ElementId elementId in elementIdSet)
			{
				try
				{
					Element conElement = _doc.GetElement(elementId);
					if (conElement.GetType() != typeof(PipingSystem))
					{
						var fitting = (conElement as FamilyInstance).Symbol;
						var cuFittingName = fitting.FamilyName + " && " + fitting.Name;
						if (!string.IsNullOrEmpty(cuFittingName))
						{
							if (fittingCounter == 1)
							{
								component.PipeFitting1 = cuFittingName;
							}
							else
							{
								component.PipeFitting2 = cuFittingName;
							}
						}
						if (fittingCounter == 1)
						{
							component.POSFT1 = GetPositionNumber(conElement);
						}
						else
						{
							component.POSFT2 = GetPositionNumber(conElement);
						}
						// Tees and caps get no Z value. For other mechanical fittings, the
						// connector joined to this pipe names a fitting parameter whose length
						// becomes Z1 or Z2 and is appended to the fitting name in brackets.
						if (conElement is FamilyInstance && (conElement as FamilyInstance).MEPModel is MechanicalFitting cuMechFitting && cuMechFitting.PartType != PartType.Tee && cuMechFitting.PartType != PartType.Cap)
						{
							// If no connector links to the pipe this returns null, and reading
							// Description throws into the catch, leaving Z unset.
							Connector subConnector = GetBoundedConnector(conElement, elem);
							if (string.IsNullOrEmpty(subConnector.Description))
							{
								LogWriter.WriteLog(Path.Combine(_outputPath, "VOB_Export_" + _initTime + ".log"), string.Format("The part {0} with ElementId {1} has no Z{2} type description parameter.", cuFittingName, conElement.Id.IntegerValue, fittingCounter));
							}
							else
							{
								var subParam = conElement.LookupParameter(subConnector.Description);
								if (subParam == null)
								{
									LogWriter.WriteLog(Path.Combine(_outputPath, "VOB_Export_" + _initTime + ".log"), string.Format("The part {0} with ElementId {1} has no Z{2} parameter.", cuFittingName, conElement.Id.IntegerValue, fittingCounter));
								}
								else
								{
									if (fittingCounter == 1)
									{
										component.Z1 = Math.Round(subParam.AsDouble().ConvertFromFeetToMM(), 3);
										component.PipeFitting1 += "[" + subConnector.Description + "]";
									}
									else
									{
										component.Z2 = Math.Round(subParam.AsDouble().ConvertFromFeetToMM(), 3);
										component.PipeFitting2 += "[" + subConnector.Description + "]";
									}
								}
							}
						}
					}
				}
				catch (Exception)
				{

				}
				fittingCounter++;
			}
		}
		/// <summary>
		/// Writes "fitting : position" into ALG_Formteil_1 and ALG_Formteil_2. A missing parameter
		/// is logged and skipped, and the transaction is committed even if neither exists.
		/// </summary>
		private static void SetFittingParams(Element elem, Component component)
		{
			Document doc = elem.Document;
			Parameter formteil1Param = elem.LookupParameter("ALG_Formteil_1");
			Parameter formteil2Param = elem.LookupParameter("ALG_Formteil_2");
			if (formteil2Param == null)
			{
				LogWriter.WriteLog(Path.Combine(_outputPath, "VOB_Export_" + _initTime + ".log"), "Calculated Formteil 2 shared parameter could not be found!");
			}
			if (formteil1Param == null)
			{
				LogWriter.WriteLog(Path.Combine(_outputPath, "VOB_Export_" + _initTime + ".log"), "Calculated Formteil 1 shared parameter could not be found!");
			}
			using (Transaction t = new Transaction(doc, "Calculated Prefablength is written..."))
			{
				t.Start();
				if (formteil1Param != null)
				{
					formteil1Param.Set(component.PipeFitting1 + " : " + component.POSFT1);
				}
				if (formteil2Param != null)
				{
					formteil2Param.Set(component.PipeFitting2 + " : " + component.POSFT2);
				}
				t.Commit();
			}
		}
		/// <summary>
		/// Missing ALG_PrefabLength is logged and nothing is written.
		/// </summary>
		private static void SetPrefabLengthParams(Element elem, Component component)
		{
			Document doc = elem.Document;
			//Write calculated prefab length into "ALG_PrefabLength"
			Parameter prefabLengthCalculatedParam = elem.LookupParameter("ALG_PrefabLength");
			if (prefabLengthCalculatedParam == null)
			{
				LogWriter.WriteLog(Path.Combine(_outputPath, "VOB_Export_" + _initTime + ".log"), "Calculated prefabrication length shared parameter could not be found!");
				return;
			}
			using (Transaction t = new Transaction(doc, "Calculated Prefablength is written..."))
			{
				t.Start();
				// The value is written as text with a unit suffix, so 1234 becomes "1234mm", which
				// SetValueString parses.
				prefabLengthCalculatedParam.SetValueString(component.PrefabLengthCalculated.ToString() + "mm");
				t.Commit();
			}
		}
		/// <summary>
		/// Returns "N/A" when the instance comment is null or empty.
		/// </summary>
		private static string GetComment(Element pipe)
		{
			string pipeComment = pipe.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS).AsString();
			if (string.IsNullOrEmpty(pipeComment))
			{
				return "N/A";
			}
			return pipeComment;
		}
		/// <summary>
		/// Returns the fitting connector that belongs to a system and whose references include the
		/// pipe, or null if there is none. The break leaves only the inner loop, so a later
		/// matching connector replaces an earlier one.
		/// </summary>
		private static Connector GetBoundedConnector(Element fittingElement, Element pipe)
		{
			var fittingInstance = fittingElement as FamilyInstance;
			Connector boundConnector = null;
			foreach (Connector connector in fittingInstance.MEPModel.ConnectorManager.Connectors)
			{
				if (connector.MEPSystem != null)
				{
					foreach (Connector subConnector in connector.AllRefs)
					{
						if (subConnector.Owner.Id == pipe.Id)
						{
							boundConnector = connector;
							break;
						}
					}
				}

			}
			return boundConnector;
		}
		/// <summary>
		/// Pipe diameter converted to mm and rounded to three decimals.
		/// </summary>
		private static double GetNominalDiameter(Element pipe)
		{
			var diameter = pipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).AsDouble();
			return Math.Round(diameter.ConvertFromFeetToMM(), 3);
		}
		/// <summary>
		/// Material and system are returned as display strings, not IDs.
		/// </summary>
		private static string GetMaterial(Element pipe)
		{
			return pipe.get_Parameter(BuiltInParameter.RBS_PIPE_MATERIAL_PARAM).AsValueString();
		}
		private static string GetSystemName(Element pipe)
		{
			return pipe.get_Parameter(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM).AsValueString();
		}
		/// <summary>
		/// A missing parameter makes the lookup throw. A dialog is shown and the exception
		/// rethrown, so every pipe without the parameter shows the dialog once.
		/// </summary>
		private static double GetVobLengthPipe(Element pipe)
		{
			try
			{
				double rawPipeLength = pipe.LookupParameter("ALG_VOBLength").AsDouble();
				return Math.Round(rawPipeLength.ConvertFromFeetToMM(), 3);
			}
			catch
			{
				TaskDialog.Show("Parameter not found", "VOB Length parameter could not be found. \n Please ensure that you have calculated the VOB Lengths.");
				throw;
			}
		}
		/// <summary>
		/// Returns the Mark value, or "N/A" when it is blank or whitespace.
		/// </summary>
		private static string GetPositionNumber(Element element)
		{
			var output = element.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).AsString();
			if(string.IsNullOrWhiteSpace(output)) {
				output = "N/A";
			}
			return output;
		}

	}
}
