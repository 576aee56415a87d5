/*
 * Applies insulation presets to AEC building members in the active AutoCAD drawing. The presets
 * live in an XML file beside the assembly, named by the "IsoConfigFile" app setting; IOHandler
 * reads and writes that file through IsoContainer and IsoObject. SetInsulationForMember has the
 * user select members and pick a preset in a dialog, then runs all edits in one transaction. For
 * each member it clears display overrides, adds per-representation overrides via SetDisplayProp,
 * sets the insulation thickness and writes the preset name into a property set. The configuration
 * loaded in the constructor is read by every method, and SetDisplayProp's own transaction runs
 * nested inside SetInsulationForMember's.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Xml.Serialization;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Aec.Building.DatabaseServices;
using Autodesk.Aec.Building.Hvac.DatabaseServices;
using Autodesk.Aec.Building.Piping.DatabaseServices;
using Autodesk.Aec.DatabaseServices;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using ObjectXMLSerializer = JalriTix.ObjectXmlSerializer.ObjectXMLSerializer<JalriTix.Cad.Ame.Insulation.IsoContainer>;
using Display = JalriTix.Cad.Aca.Utils.Display;
using Linetypetools = JalriTix.Cad.Acd.Utilities.Linetypetools;
using Selection = JalriTix.Cad.Acd.Utilities.Selection;
using LayerTools = JalriTix.Cad.Acd.Utilities.LayerTools;

namespace JalriTix.Cad.Ame.Insulation
{
    /// <summary>
    /// Entry point for the insulation commands; each instance reads the assembly's configuration
    /// once and reuses it for every setting lookup.
    /// </summary>
    public class Insulation
    {
        /// <summary>
        /// Loads the configuration that belongs to this assembly; mConf is the result the other
        /// methods read app settings from.
        /// </summary>
        private ConfigManager.Manager mConfigMan;
        private System.Configuration.Configuration mConf;
        public Insulation()
        {
            mConfigMan = new ConfigManager.Manager(this.GetType().Assembly, true);
            mConf = mConfigMan.MyConfiguration;
        }
        /// <summary>
        /// Rewrites the preset file in the serializer's current format, or creates it with an empty
        /// preset list if it does not exist; any load or save error is shown in a message box
        /// instead of being thrown.
        /// </summary>
        private void UpdateMappingFile(string file)
        {
            try
            {
                IsoContainer obj = File.Exists(file) ? ObjectXMLSerializer.Load(file) : new IsoContainer();
                IOHandler.IsoSave(file, obj);
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        public void EditIsoConfig()
        {
            // The config file path is the assembly's directory joined with the "IsoConfigFile"
            // setting, so that setting must be present or this line throws.
            string SFile = Path.Combine(Path.GetDirectoryName(this.GetType().Assembly.Location), mConf.AppSettings.Settings["IsoConfigFile"].Value.ToString());
            FileInfo f = new FileInfo(SFile);
            // A missing or read-only file opens no editor and gives the user no message.
            if (f.Exists && !f.IsReadOnly)
            {
                Windows.Forms.Editors.XMLEditorDLG ed = new Windows.Forms.Editors.XMLEditorDLG();
                ed.Filename = SFile;
                ed.ShowDialog();
            }
        }
        /// <summary>
        /// Workflow: select Member objects, load presets, show the preset dialog, then apply or
        /// reset insulation on every selected object in one transaction.
        /// </summary>
        public void SetInsulationForMember()
        {
            Selection myselect = new Selection();
            myselect.AddMessage = "Select Member objects :";
            myselect.AllowedClasses.Add(typeof(Autodesk.Aec.Building.DatabaseServices.Member), false);
            myselect.RemoveMessage = "Remove Member objects :";
            myselect.CollectObjectIDs(false);

            // An empty selection ends the command before the preset file is read or any dialog is
            // shown.
            if (myselect.ObjectIDs.Count <= 0)
                return;

            // IsoLoad returns an empty container when the file is missing or cannot be read, so
            // the dialog may open with no presets.
            IsoContainer isocont = IOHandler.IsoLoad(Path.Combine(Path.GetDirectoryName(this.GetType().Assembly.Location), mConf.AppSettings.Settings["IsoConfigFile"].Value.ToString()));
            IsoDLG isodlg = new IsoDLG();
            isodlg.MyIsoContainer = isocont;
            var dlgresult = isodlg.ShowDialog();
            bool bisoinsulation = false;
            bool bResetInsulation = false;
            IsoObject myiso = null;
            // OK applies the selected preset, No removes insulation by setting thickness to zero,
            // and any other result (such as Cancel) leaves the drawing untouched.
            if (dlgresult == System.Windows.Forms.DialogResult.OK)
            {
                myiso = isodlg.GetSelectedIsoItem();
                bisoinsulation = true;
                bResetInsulation = true;
            }
            else if (dlgresult == System.Windows.Forms.DialogResult.No)
            {
                // bResetInsulation is true on both paths that continue, so the reset branch below
                // runs whenever no preset is applied.
                bisoinsulation = false;
                bResetInsulation = true;
            }
            else
                return;

            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = db.TransactionManager;
            // This outer transaction holds every member's changes; SetDisplayProp starts a nested
            // one, which AutoCAD keeps only if this one commits.
            Transaction trans = db.TransactionManager.StartTransaction();

            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            try
            {
                foreach (ObjectId myid in myselect.ObjectIDs)
                {
                    // The selection only allowed Member classes, so the cast is expected to
                    // succeed.
                    Autodesk.Aec.Building.DatabaseServices.Member mymember = trans.GetObject(myid, OpenMode.ForRead) as Autodesk.Aec.Building.DatabaseServices.Member;
                    //Remove any overrides
                    Display.DeleteDisplayOverrides(mymember);
                    if (bisoinsulation)
                    {
                        // Linetype and layer are resolved again for each member; getLayer is
                        // passed the preset's layer name, color and linetype.
                        ObjectId myltid = Linetypetools.GetLinetypeIdForLinetypename(myiso.IsoLinetype);
                        ObjectId myLayerId = new LayerTools().getLayer(myiso.IsoLayer, myiso.IsoColorIndex, myiso.IsoLinetype, null, true);
                        StringCollection displaypropname = new StringCollection();
                        // The setting is a semicolon-separated list of display component names,
                        // e.g. "A;B" gives two names, each compared exactly against component
                        // names in SetDisplayProp.
                        displaypropname.AddRange(mConf.AppSettings.Settings["IsoDisplayProperty"].Value.ToString().Split(';'));
                        SetDisplayProp(mymember, displaypropname, myiso.IsoColorIndex, myltid, myLayerId);

                        //Set Thickness
                        if (!mymember.IsWriteEnabled)
                            mymember.UpgradeOpen();
                        // The member was opened ForRead, so it must be upgraded before
                        // InsulationThickness can be written.
                        mymember.InsulationThickness = myiso.IsoThickness;

                        Aca.PropertyManager.MyPropertyManager mmgr = new Aca.PropertyManager.MyPropertyManager();
                        // The property set named by "IsoPSetName" is attached first so that the
                        // property named by "IsoPSetPropertyName" can then receive the preset
                        // name.
                        mmgr.AddPropertySetToEntity(mConf.AppSettings.Settings["IsoPSetName"].Value.ToString(), myid);
                        mmgr.SetValuesFromPropertyByName(mConf.AppSettings.Settings["IsoPSetName"].Value.ToString(), mConf.AppSettings.Settings["IsoPSetPropertyName"].Value.ToString(), mymember, myiso.IsoName);
                    }
                    else if (bResetInsulation)
                    {
                        if (!mymember.IsWriteEnabled)
                            mymember.UpgradeOpen();

                        mymember.InsulationThickness = 0;
                    }
                }
                // Commit happens only after every member succeeded; one exception aborts the
                // changes to all members without telling the user.
                trans.Commit();
            }
            catch (System.Exception)
            {
                trans.Abort();
            }
            finally
            {
                trans.Dispose();
            }
        }
        /// <summary>
        /// Adds display overrides to one object: for each display representation of its exact
        /// class, every display component whose name is in displaypropNames gets the given color,
        /// linetype and layer.
        /// </summary>
        private void SetDisplayProp(Autodesk.Aec.Building.DatabaseServices.Member myGeo, StringCollection displaypropNames, short Colorindex, ObjectId idLinetype, ObjectId idLayer)
        {
            Database tmpdb = Application.DocumentManager.MdiActiveDocument.Database;
            Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = tmpdb.TransactionManager;
            Transaction trans = tm.StartTransaction();
            try
            {
                Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

                Autodesk.Aec.DatabaseServices.DisplayRepresentationManager repmgrspace = new Autodesk.Aec.DatabaseServices.DisplayRepresentationManager(tmpdb);
                ObjectIdCollection coldisprep = new ObjectIdCollection();

                // Matching uses the exact runtime type, so only Duct, DuctFitting, Pipe and
                // PipeFitting are handled; any other type leaves coldisprep empty and the method
                // adds nothing.
                if (myGeo.GetType() == typeof(Autodesk.Aec.Building.Hvac.DatabaseServices.Duct))
                {
                    coldisprep = repmgrspace.GetAllDisplayRepresentationsWorkForSpecifiedClass(RXObject.GetClass(typeof(Autodesk.Aec.Building.Hvac.DatabaseServices.Duct)));
                }
                else if (myGeo.GetType() == typeof(Autodesk.Aec.Building.Hvac.DatabaseServices.DuctFitting))
                {
                    coldisprep = repmgrspace.GetAllDisplayRepresentationsWorkForSpecifiedClass(RXObject.GetClass(typeof(Autodesk.Aec.Building.Hvac.DatabaseServices.DuctFitting)));
                }
                else if (myGeo.GetType() == typeof(Autodesk.Aec.Building.Piping.DatabaseServices.Pipe))
                {
                    coldisprep = repmgrspace.GetAllDisplayRepresentationsWorkForSpecifiedClass(RXObject.GetClass(typeof(Autodesk.Aec.Building.Piping.DatabaseServices.Pipe)));
                }
                else if (myGeo.GetType() == typeof(Autodesk.Aec.Building.Piping.DatabaseServices.PipeFitting))
                {
                    coldisprep = repmgrspace.GetAllDisplayRepresentationsWorkForSpecifiedClass(RXObject.GetClass(typeof(Autodesk.Aec.Building.Piping.DatabaseServices.PipeFitting)));
                }
                foreach (ObjectId item in coldisprep)
                {
                    DisplayRepresentation disprep = trans.GetObject(item, OpenMode.ForRead) as DisplayRepresentation;
                    DisplayProperties dispProp = null;
                    // Gets the display properties this representation uses for myGeo; an invalid
                    // id means the representation has none for it and is skipped.
                    ObjectId idobjectDisplayProperty = disprep.GetDisplayPropertiesId(myGeo);

                    if (!idobjectDisplayProperty.IsValid)
                        continue;

                    dispProp = trans.GetObject(idobjectDisplayProperty, OpenMode.ForRead) as DisplayProperties;
                    if (dispProp == null)
                        continue;

                    StringCollection disPropColl = new StringCollection();
                    dispProp.GetDisplayComponents(out disPropColl);
                    foreach (string disp in disPropColl)// for each display component
                    {
                        int index = -1;
                        // Component names are compared case-sensitively with the configured names;
                        // a component that matches no name is left unchanged.
                        foreach (string dispname in displaypropNames)  // compare for each display component the displaycomponentname with the settings displaycomponentname
                        {
                            if (dispname != disp)
                                continue;

                            try
                            {
                                // The edits go to a clone, which is then stored as an override on
                                // myGeo alone, so the display properties that other objects use
                                // stay unchanged.
                                DisplayProperties dispPropClone = dispProp.Clone() as DisplayProperties;

                                StringCollection mycomponents = new StringCollection();

                                DisplayComponent[] components = dispPropClone.GetDisplayComponents(out mycomponents);
                                // The index is looked up in the clone's own component list so that
                                // the component edited belongs to the clone, not the original.
                                index = mycomponents.IndexOf(disp);

                                if (index != -1)
                                {
                                    if (!dispPropClone.IsWriteEnabled)
                                        dispPropClone.UpgradeOpen();

                                    // A component that is not a DisplayComponentEntity gives null
                                    // here; the exception it then causes is caught below.
                                    DisplayComponentEntity disentity = components[index] as DisplayComponentEntity;

                                    disentity.IsApplicable = true;
                                    disentity.IsVisible = true;
                                    // Material-driven display is turned off so the color, linetype
                                    // and layer set next take effect.
                                    disentity.ByMaterial = false;

                                    disentity.ColorIndex = Colorindex;
                                    // A null linetype or layer id keeps the component's existing
                                    // value; only the color is set in every case.
                                    if (idLinetype != ObjectId.Null)
                                        disentity.LinetypeId = idLinetype;
                                    if (idLayer != ObjectId.Null)
                                        disentity.LayerId = idLayer;

                                    // The changed clone is placed in myGeo's override extension
                                    // dictionary, and its new id is what the override record
                                    // refers to.
                                    ObjectId overrideDisplayPropId = Override.AddToOverrideExtensionDictionaryAndClose(myGeo, dispPropClone);
                                    OverrideDisplayProperties myOverrideDisp = new OverrideDisplayProperties();
                                    // The override is tied to this display representation id, so
                                    // it affects myGeo only in that representation.
                                    myOverrideDisp.ViewId = item;
                                    myOverrideDisp.DisplayPropertyId = overrideDisplayPropId;

                                    if (!myGeo.IsWriteEnabled)
                                        myGeo.UpgradeOpen();

                                    myGeo.Overrides.Add(myOverrideDisp);

                                    // Reset so the next match in the configured name list starts
                                    // from a clean index.
                                    index = -1;
                                }
                            }
                            catch (System.Exception)
                            {
                                // A failure on one component is reported on the command line, and
                                // the loop continues with the remaining names and components.
                                ed.WriteMessage(string.Format("\nERROR rep name :'{0}',display component :'{1}'", disprep.Name, disp));
                            }
                        }
                    }
                }
                trans.Commit();
            }
            catch (System.Exception)
            {
                // Any error outside the per-component handler discards all overrides for this
                // object without notifying the caller.
                trans.Abort();
            }
            finally
            {
                trans.Dispose();
            }
        }
    }
    /// <summary>
    /// Root of the preset XML file; it holds the list of presets and nothing else.
    /// </summary>
    [XmlRoot()]
    public class IsoContainer
    {
        /// <summary>
        /// Untyped list whose items are expected to be IsoObject; the XmlArrayItem attribute below
        /// tells the serializer that element type.
        /// </summary>
        private ArrayList _isoObjects;

        public IsoContainer()
        {
            _isoObjects = new ArrayList();
        }

        /// <summary>
        /// Items are written inside a "myisoobjects" element, so that name must match existing
        /// preset files.
        /// </summary>
        [XmlArrayAttribute(ElementName = "myisoobjects"), XmlArrayItem(typeof(IsoObject))]
        public ArrayList IsoObjects
        {
            get { return _isoObjects; }
            set { _isoObjects = value; }
        }
    }
    /// <summary>
    /// One insulation preset as stored in XML and edited in a property grid; the German DisplayName
    /// numbers set the order in which the grid lists the properties.
    /// </summary>
    public class IsoObject : ICustomTypeDescriptor
    {
        /// <summary>
        /// These defaults apply to new presets and to any element missing from a loaded XML entry.
        /// </summary>
        private string _Isoname = "abc";
        private short _Isocolorindex = 1;
        private string _IsoLayer = "Insulation";
        private string _IsoLinetype = "Hidden";
        private double _Isothickness = 30;
        private string _IsoType = "1";
        public IsoObject() { }
        /// <summary>
        /// Returns the preset name, so controls that show objects by ToString list presets by name.
        /// </summary>
        public override string ToString()
        {
            return this.IsoName;
        }

        #region properties
        [XmlElement(ElementName = "isoname"), DisplayName("1. Isolierungsname"), Description("Der Name der Isolierung")]
        public string IsoName
        {
            get { return _Isoname; }
            set { _Isoname = value; }
        }
        [XmlElement(ElementName = "isocolorindex"), DisplayName("2. Farbindex"), Description("Der Farbindex der Isolierung. Für Grundfarben kann auch der Name eingetragen werden, sonst die Nummer.")]
        public short IsoColorIndex
        {
            get { return _Isocolorindex; }
            set { _Isocolorindex = value; }
        }
        [XmlElement("isolayer"), DisplayName("2.1. Isolierungslayer"), Description("Der Layer für die Isolierung.")]
        public string IsoLayer
        {
            get { return _IsoLayer; }
            set { _IsoLayer = value; }
        }
        [XmlElement(ElementName = "isolinetype"), DisplayName("3. Linientyp"), Description("Der Linientyp der Isolierung")]
        public string IsoLinetype
        {
            get { return _IsoLinetype; }
            set { _IsoLinetype = value; }
        }
        [XmlElement(ElementName = "isothickness"), DisplayName("4. Dicke"), Description("Die Dicke der Isolierung")]
        public double IsoThickness
        {
            get { return _Isothickness; }
            set { _Isothickness = value; }
        }
        [XmlElement(ElementName = "isotype"), DisplayName("5. Isolierungstyp"), Description("Der Isolierungstyp. Kann für externe Schnittstellen genutzt werden, hier privaRo")]
        public string IsoType
        {
            get { return _IsoType; }
            set { _IsoType = value; }
        }

        #endregion

        #region Interface ICustomTypeDescriptor
        /// <summary>
        /// Each ICustomTypeDescriptor member forwards to TypeDescriptor with noCustomTypeDesc set
        /// to true, which reads the class's own metadata and keeps TypeDescriptor from calling back
        /// into this interface.
        /// </summary>
        public System.ComponentModel.AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }
        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }
        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }
        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }
        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }
        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }
        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }
        public EventDescriptorCollection GetEvents(System.Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }
        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }
        public PropertyDescriptorCollection GetProperties(System.Attribute[] attributes)
        {
            return TypeDescriptor.GetProperties(this, attributes, true);
        }
        public PropertyDescriptorCollection GetProperties()
        {
            return TypeDescriptor.GetProperties(this, true);
        }
        /// <summary>
        /// Returning this makes every property descriptor get and set values on this instance.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }
        #endregion
    }
    /// <summary>
    /// Reads and writes the preset file; loading reports its errors to the user, while saving
    /// leaves them to the caller.
    /// </summary>
    public static class IOHandler
    {
        /// <summary>
        /// The fresh container is the fallback result: it is returned unchanged when the file is
        /// missing or when deserialization throws, the latter after a message box with the full
        /// exception.
        /// </summary>
        public static IsoContainer IsoLoad(string sfile)
        {
            IsoContainer cont = new IsoContainer();
            try
            {
                if (File.Exists(sfile))
                    cont = ObjectXMLSerializer.Load(sfile);
            }
            catch (System.Exception ex)
            {

                MessageBox.Show(ex.ToString());
            }
            return cont;
        }
        public static void IsoSave(string sfile, IsoContainer cont)
        {
            // Writes the file as UTF-16 (Encoding.Unicode); there is no catch here, so callers
            // must handle I/O errors.
            ObjectXMLSerializer.Save(cont, sfile, System.Text.Encoding.Unicode);
        }
    }
}
