/*
 * Connects the guideline model to the property-grid view. It builds one PropertyRow per element
 * from parameter containers and writes edited grid values back into those containers. Settings
 * come from a settings manager and a project storage object. When the manager's settings pass its
 * check and storage holds nothing yet, they are copied into storage before storage is loaded, and
 * the model is built from the stored guideline file. The view must be set before SetProperties,
 * because SetProperties builds rows from m_mappingCode and pushes them straight to m_view.
 * BIMQEnumValueConverter reaches this presenter through a static property assigned whenever an
 * enum spec is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BimQ.Revit.AIA;
using JalriTix.AIA.Editor.Lib.Interfaces.Storage;
using JalriTix.Rvt.AIA.Editor.Interfaces;
using JalriTix.Rvt.AIA.Editor.Lib;
using JalriTix.Rvt.AIA.Editor.UI.View;
using JalriTix.Utils;
using Guideline.Model.Enums;
using Guideline.Model.Model;

namespace JalriTix.Rvt.AIA.Editor.UI.Presenter
{
    public class AIAPresenter : IPresenter
    {
        private IModel m_model;
        private IView m_view;

        public List<PropertyRow> InternalProperties { get; set; }
        /// <summary>
        /// Getters tolerate a null ProjectSettings.Value by returning null, while setters write
        /// straight into it.
        /// </summary>
        private string GuidelineFilename
        {
            get { return ProjectSettings.Value?.AIAFile; }
            set { ProjectSettings.Value.AIAFile = value; }
        }
        public string ClassificationProperty
        {
            get { return ProjectSettings.Value?.AIAClassifyProperty; }
            private set { ProjectSettings.Value.AIAClassifyProperty = value; ; }
        }
        /// <summary>
        /// Overwritten for each element processed by CreateGenericProperties and
        /// UpdateExternalProperties. It holds that element's value of the parameter named by
        /// ClassificationProperty.
        /// </summary>
        public string ClassificationValue { get; set; }
        public bool IsIdentifiedById
        {
            get { return ProjectSettings.Value.IsIdentifiedById; } 
            set { ProjectSettings.Value.IsIdentifiedById = value; }
        }

        public IGuidelineSettingsManager SettingsManager { get; set; }
        public IXStorage<AIAProjectSettings> ProjectSettings { get; set; }
        public bool SettingsDefined { get; set; }

        /// <summary>
        /// Key passed to every model lookup of classification properties and mappings. It is empty
        /// until SetMappingCode is called.
        /// </summary>
        private string m_mappingCode = "";
        private List<ObjectContainer> objectContainers;

        public AIAPresenter(IGuidelineSettingsManager mgr, IXStorage<AIAProjectSettings> storage)
        {
            // The manager is loaded first so that the check and any migration below see its loaded
            // values.
            mgr.LoadSettings();
            SettingsManager = mgr;
            ProjectSettings = storage;
            // Migration runs only when storage has nothing yet, so existing project settings are
            // never overwritten.
            if (mgr.CheckSettings() && !storage.Exists())
            {
                MigrateSettings(mgr, storage);
            }
            // Loaded after any migration save, so the GuidelineFilename read on the next line sees
            // the migrated file.
            storage.LoadSettings();
            m_model = new AIAModel(GuidelineFilename);
        }

        private void MigrateSettings(IGuidelineSettingsManager manager, IXStorage<AIAProjectSettings> storage)
        {
            if (manager.CheckSettings())
            {
                var s = new AIAProjectSettings
                {
                    AIAClassifyProperty = manager.ClassificationParameter,
                    AIAFile = manager.GuidelineFile,
                    AIASharedParamFile = manager.SharedParameterFile,
                    IsIdentifiedById = manager.IsIdentifiedById
                };
                storage.SaveSettings(s);
            }
        }

        public void DefineSettings()
        {
            var settings = new BimQSettings(SettingsManager, ProjectSettings);
            // SettingsDefined becomes true here whenever the manager's settings are valid, even if
            // the dialog below is then cancelled.
            if (SettingsManager.CheckSettings())
            {
                SettingsManager.LoadSettings();
                SettingsDefined = true;
            }

            settings.ShowDialog();
            // The model is reloaded only when the dialog's nullable result is true.
            if (settings.DialogResult != null && settings.DialogResult.Value)
            {
                m_model.ReloadModel(GuidelineFilename);
                SettingsDefined = true;
            }
        }

        public void SetNewModel()
        {
            m_model = new AIAModel(GuidelineFilename);
        }

        public void SetView(IView view)
        {
            m_view = view;
        }


        public void SetMappingCode(string categoryName)
        {
            m_mappingCode = categoryName;
        }

        public void SetProperties(List<ObjectContainer> lst)
        {
            objectContainers = lst;
            SetUpInternalProperties();
        }

        public List<ObjectContainer> GetObjectContainers()
        {
            return objectContainers;
        }

        private void SetUpInternalProperties()
        {
            InternalProperties = CreateGenericProperties();
            m_view.SetSupportedItemProperties(InternalProperties);
        }

        /// <summary>
        /// Returns null when no container has the given element id.
        /// </summary>
        public List<ParamContainer> GetPropertyContainers(int ElementId)
        {
            return objectContainers.Find(obj => obj.ElementId == ElementId)?.Parameters;
        }

        /// <summary>
        /// Reverses CreateGenericProperties. Each row's ModuleName is parsed back to an element id
        /// to find its container. Each spec name is then mapped to an external parameter name
        /// through the model, and the grid value is written into that parameter. Specs with no
        /// classification property, no mapping, or no matching parameter are skipped.
        /// </summary>
        public void UpdateExternalProperties(List<PropertyRow> prows)
        {
            foreach (var prow in prows)
            {
                if (objectContainers == null)
                {
                    return;
                }

                var matchingObj = objectContainers.Find(obj => obj.ElementId == int.Parse(prow.ModuleName));
                ClassificationValue = FindClassificationValue(matchingObj.Parameters);
                foreach (PropertySpec spec in prow.Properties)
                {
                    string revitName = null;

                    var classPro = GetPropertiesForCurrentClassification().Find(x => x.Name == spec.Name);
                    if (classPro != null)
                    {
                        revitName = m_model.GetExternalPropertyNameFromMapping(classPro.PropertyAssignment.Property);
                    }

                    if (!string.IsNullOrEmpty(revitName))
                    {
                        var paramItem = matchingObj.Parameters.Find(x => x.DefinitionName == revitName);
                        var indx = matchingObj.Parameters.IndexOf(paramItem);
                        if (paramItem != null)
                        {
                            // Assigns through the container object in the element's list, so
                            // holders of the list returned by GetObjectContainers see the new
                            // value.
                            matchingObj.Parameters[indx].Value = prow[spec.Name];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects every enum value of each enum-typed property whose assigned property name
        /// equals the grid display name. If several properties match, their values are
        /// concatenated.
        /// </summary>
        public List<string> GetSupportedValuesForEnum(string displayname)
        {
            var lst = new List<string>();
            if (m_mappingCode != null)
            {
                foreach (var pro in GetPropertiesForCurrentClassification())
                {
                    if (pro.PropertyAssignment.Property is IPropertyEnum &&
                        pro.PropertyAssignment.Property.Name == displayname)
                    {
                        foreach (var item in (pro.PropertyAssignment as IPropertyEnumAssignment).SelectedEnum.Values)
                        {
                            lst.Add(item.Value);
                        }
                    }
                }
            }

            return lst;
        }

        /// <summary>
        /// Checks the first enum-assigned classification property whose Name equals the display
        /// name. Returns false if there is none or if any lookup throws.
        /// </summary>
        public bool IsFreeTextEnabled(string displayname)
        {
            var enabled = false;
            if (m_mappingCode != null)
            {
                try
                {
                    var classificationProperty = GetPropertiesForCurrentClassification()
                        ?.Where(x => x.PropertyAssignment is IPropertyEnumAssignment && x.Name == displayname)
                        .FirstOrDefault();

                    if (classificationProperty == null)
                    {
                        return false;
                    }

                    enabled = (classificationProperty.PropertyAssignment as IPropertyEnumAssignment).FreeTextEnabled;
                }
                catch (Exception)
                {
                }
            }

            return enabled;
        }

        /// <summary>
        /// Returns null when the element has no parameter with that name or the parameter's value
        /// is null.
        /// </summary>
        private string FindClassificationValue(List<ParamContainer> defs)
        {
            string ret = null;
            var param = defs.Find(x => x.DefinitionName == ClassificationProperty);
            if (param != null)
            {
                ret = param.Value?.ToString();
            }

            return ret;
        }

        /// <summary>
        /// Builds one row per element, with ModuleName set to the element id as text. A property is
        /// skipped when the element has no mapped parameter for it or when building it throws. Rows
        /// are added only after their first property, so elements 101 and 102, where only 102 has
        /// mapped parameters, yield the single row "102".
        /// </summary>
        private List<PropertyRow> CreateGenericProperties()
        {
            var rows = new List<PropertyRow>();
            foreach (var obj in objectContainers)
            {
                var prow = new PropertyRow
                {
                    ClassName = m_mappingCode,
                    ModuleName = obj.ElementId.ToString()
                };
                ClassificationValue = FindClassificationValue(obj.Parameters);
                foreach (var classpro in GetPropertiesForCurrentClassification())
                {
                    var param = GetParamContainerForProperty(classpro, obj);
                    if (param == null)
                    {
                        continue;
                    }

                    try
                    {
                        if (classpro.PropertyAssignment is IPropertyEnumAssignment)
                        {
                            var spec = GetEnumSpec(classpro);
                            var val = GetValueFromRvt(classpro, obj);
                            // A property is read-only if the guideline marks it read-only or the
                            // element's parameter is read-only.
                            spec.ReadOnlyProperty = spec.ReadOnlyProperty || param.Readonly;
                            prow.Add(spec, val);
                        }
                        else if (classpro.PropertyAssignment is IPropertySimpleAssignment)
                        {
                            var spec = GetSingleSpec(classpro);
                            var val = GetValueFromRvt(classpro, obj);
                            spec.ReadOnlyProperty = spec.ReadOnlyProperty || param.Readonly;
                            prow.Add(spec, val);
                        }

                        // The row instance is added once, after its first successfully added
                        // property.
                        if (!ReferenceEquals(rows.LastOrDefault(), prow))
                            rows.Add(prow);

                    }
                    catch (Exception)
                    {

                    }
                }
            }

            return rows;
        }

        private ParamContainer GetParamContainerForProperty(IClassificationProperty classpro, ObjectContainer obj)
        {
            var name = m_model.GetExternalPropertyNameFromMapping(classpro.PropertyAssignment.Property);
            return obj.Parameters.Find(x => x.DefinitionName == name);
        }

        /// <summary>
        /// Converts a parameter value to the CLR type chosen by GetPropertyDataType. Returns null
        /// when Parameters is null. Returns "" when there is no mapped parameter, its value is
        /// null, or parsing throws. For example, Integer "12" gives 12, while "12.5" throws and
        /// leaves "".
        /// </summary>
        private object GetValueFromRvt(IClassificationProperty pdef, ObjectContainer obj)
        {
            object ret = "";
            if (obj.Parameters == null)
            {
                return null;
            }

            var param = GetParamContainerForProperty(pdef, obj);
            if (param != null && param.Value != null)
            {
                try
                {
                    switch (pdef.PropertyAssignment.Property.StorageType)
                    {
                        case StorageType.String:
                        case StorageType.Character:
                        case StorageType.Time:
                        case StorageType.Date:
                            ret = param.Value != null ? param.Value.ToString() : "";
                            break;

                        case StorageType.Integer:
                            ret = param.Value != null ? int.Parse(param.Value.ToString()) : 0;
                            break;
                        case StorageType.Boolean:
                            // "1" and any casing of "true" give true; every other text gives
                            // false.
                            ret =param.Value.ToString() == "1" || param.Value.ToString().ToLower() == "true"  ? true : false;
                            break;

                        case StorageType.Real:
                            // Both branches unify to double, so empty text gives 0.0 rather than
                            // an int. double.Parse uses the current culture.
                            ret = param.Value != null && !string.IsNullOrEmpty(param.Value.ToString()) ? double.Parse(param.Value.ToString()) : 0;
                            break;

                        default:
                            ret = param.Value != null ? param.Value.ToString() : "";
                            break;
                    }
                }
                catch (Exception)
                {
                }
            }

            return ret;
        }

        /// <summary>
        /// Uses the id-based lookup when IsIdentifiedById is set. Each call builds a fresh list,
        /// and it runs once per element and again inside per-property lookups.
        /// </summary>
        public List<IClassificationProperty> GetPropertiesForCurrentClassification()
        {
            if (IsIdentifiedById)
            {
                return m_model.GetPropertiesForClassificationById(m_mappingCode).ToList();
            }

            return m_model.GetPropertiesForClassification(m_mappingCode).ToList();
        }

        public IList<IMapping> GetMappingsForCurrentClassification()
        {
            if(IsIdentifiedById)
            {
                return m_model.GetMappingsForClassificationById(m_mappingCode);
            }

            return m_model.GetMappingsForClassification(m_mappingCode);
        }

        private PropertySpec GetEnumSpec(IClassificationProperty pdef)
        {
             // Points the converter's static callback at this presenter before the grid can query
             // it. The last presenter to build an enum spec is the one used.
             BIMQEnumValueConverter.Presenter = this;
            return new PropertySpec(pdef.Name, GetPropertyDataType(pdef),
                m_model.GetPsetName(pdef), GetDescription(pdef), "",
                typeof(BIMQEnumValueConverter).AssemblyQualifiedName) {ReadOnlyProperty = GetReadonlyState(pdef)};
        }

        private bool GetReadonlyState(IClassificationProperty pdef)
        {
            var ret = false;
            if (pdef.IsReadonly)
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// HtmlDecode turns entities in the guideline description into characters, for example
        /// "&amp;amp;" into "&amp;". A second line is then appended.
        /// </summary>
        private static string GetDescription(IClassificationProperty pdef)
        {
            return System.Web.HttpUtility.HtmlDecode(
                $"{pdef.PropertyAssignment.Property.Description}\nBIM-Parameter : {"Todo"}");
        }

        /// <summary>
        /// Boolean properties get BoolUiEditor, the guideline default value and the undecoded
        /// description. Other properties get the decoded description and no default. In both cases
        /// the guideline read-only flag is then applied.
        /// </summary>
        private PropertySpec GetSingleSpec(IClassificationProperty pdef)
        {
            PropertySpec ret;

            if (GetPropertyDataType(pdef) == typeof(bool))
            {
                ret = new PropertySpec(pdef.Name, GetPropertyDataType(pdef).AssemblyQualifiedName,
                    m_model.GetPsetName(pdef), pdef.Description, pdef.DefaultValue,
                    typeof(BoolUiEditor), true);
            }
            else
            {
                ret = new PropertySpec(pdef.Name, GetPropertyDataType(pdef).AssemblyQualifiedName,
                    m_model.GetPsetName(pdef), GetDescription(pdef));
            }

            ret.ReadOnlyProperty = GetReadonlyState(pdef);
            return ret;
        }

        /// <summary>
        /// Assignments that are neither simple nor enum default to String. Character, Time, Date
        /// and any other storage types also become string.
        /// </summary>
        private System.Type GetPropertyDataType(IClassificationProperty pdef)
        {
            System.Type ret = null;
            var storageType = StorageType.String;
            if (pdef.PropertyAssignment is IPropertySimpleAssignment pssa)
            {
                storageType = pssa.Property.StorageType;
            }
            else if (pdef.PropertyAssignment is IPropertyEnumAssignment penum)
            {
                storageType = penum.Property.StorageType;
            }

            switch (storageType)
            {
                case StorageType.String:
                    ret = typeof(string);
                    break;
                case StorageType.Integer:
                    ret = typeof(int);
                    break;
                case StorageType.Boolean:
                    ret = typeof(bool);
                    break;
                case StorageType.Real:
                    ret = typeof(double);
                    break;
                default:
                    ret = typeof(string);
                    break;
            }

            return ret;
        }
    }
}
