using System.Xml.Serialization;

namespace JalriTix.Cad.Mep.Manufacturer.Export.privaRo
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute("project", Namespace = "", IsNullable = false)]
    public class Project
    {

        private System.Collections.Generic.List<Order> ordersField;

        private System.Collections.Generic.List<Position> positionField;

        private System.DateTime creationdateField;

        private string userField;

        private string m_id;

        private double formatField;

        private string nameField;

        private string cityField;

        private string streetField;

        private string stateField;

        private string postalCodeField;

        private string phoneField;

        private string phone2Field;

        private string faxField;

        private string emailField;

        private string countryField;

        private string durationField;

        private string descriptionField;

        private string progField;

        private string fileVersionField;

        [System.Xml.Serialization.XmlArrayItemAttribute("order", IsNullable = false)]
        public System.Collections.Generic.List<Order> orders
        {
            get
            {
                return this.ordersField;
            }
            set
            {
                this.ordersField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayAttribute("positions")]
        [System.Xml.Serialization.XmlArrayItemAttribute("position", IsNullable = false)]
        public System.Collections.Generic.List<Position> Positions
        {
            get
            {
                return this.positionField;
            }
            set
            {
                this.positionField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("format")]
        public double format
        {
            get
            {
                return this.formatField;
            }
            set
            {
                this.formatField = value;
            }
        }


        [System.Xml.Serialization.XmlAttributeAttribute("creationdate")]
        public System.DateTime CreationDate
        {
            get
            {
                return this.creationdateField;
            }
            set
            {
                this.creationdateField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("user")]
        public string User
        {
            get
            {
                return this.userField;
            }
            set
            {
                this.userField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("guid")]
        public string Id
        {
            get
            {
                return this.m_id;
            }
            set
            {
                this.m_id = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("name")]
        public string name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("city")]
        public string city
        {
            get
            {
                return this.cityField;
            }
            set
            {
                this.cityField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("street")]
        public string street
        {
            get
            {
                return this.streetField;
            }
            set
            {
                this.streetField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("state")]
        public string state
        {
            get
            {
                return this.stateField;
            }
            set
            {
                this.stateField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("postalCode")]
        public string postalCode
        {
            get
            {
                return this.postalCodeField;
            }
            set
            {
                this.postalCodeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("phone")]
        public string phone
        {
            get
            {
                return this.phoneField;
            }
            set
            {
                this.phoneField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("phone2")]
        public string phone2
        {
            get
            {
                return this.phone2Field;
            }
            set
            {
                this.phone2Field = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("fax")]
        public string fax
        {
            get
            {
                return this.faxField;
            }
            set
            {
                this.faxField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("email")]
        public string email
        {
            get
            {
                return this.emailField;
            }
            set
            {
                this.emailField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("country")]
        public string country
        {
            get
            {
                return this.countryField;
            }
            set
            {
                this.countryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("duration")]
        public string duration
        {
            get
            {
                return this.durationField;
            }
            set
            {
                this.durationField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("description")]
        public string description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("prog")]
        public string prog
        {
            get
            {
                return this.progField;
            }
            set
            {
                this.progField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("fileVersion")]
        public string fileVersion
        {
            get
            {
                return this.fileVersionField;
            }
            set
            {
                this.fileVersionField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class Position
    {

        private System.Collections.Generic.List<ProductionHistory> productionHistoryField;

        private System.Collections.Generic.List<Param> parametersField;

        private Isolation isolationField;

        private System.Collections.Generic.List<Connection> connectionsField;

        private System.Collections.Generic.List<Barcode> barcodesField;

        private System.Collections.Generic.List<Area> areasField;

        private System.Collections.Generic.List<CheckTech> checkTechField;

        private System.Collections.Generic.List<Airturn> airturnsField;

        private System.Collections.Generic.List<Cutting> cuttingsField;

        private System.Collections.Generic.List<Standard> standardField;

        private string lVNrField;

        private int m_quantity;

        private string privaRoGUIDField;

        private string orderNrField;

        private string nameField;

        private string partIDField;

        private string partShortNameField;

        private string annotationField;

        private string privaroIDfield;

        private string cadidfield;

        private string cadfilefield;

        private string propertyfield;

        private string buildingfield;

        private string zonefield;

        private string levelfield;

        private string spacefield;

        private string systemnamefield;

        private string systemtypefield;

        public const string m_name = "name";
        public const string m_partid = "partID";
        public const string m_shortname = "shortName";
        public const string m_annotation = "annot";
        public const string m_privaroId = "privaRoID";
        public const string m_cadid = "cadID";
        public const string m_cadfile = "cadFile";
        public const string m_property = "property";
        public const string m_building = "building";
        public const string m_zone = "zone";
        public const string m_level = "level";
        public const string m_space = "space";
        public const string m_systemname = "systemname";
        public const string m_systemtype = "systemtype";


        [System.Xml.Serialization.XmlAttributeAttribute("name")]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("partID")]
        public string PartID
        {
            get
            {
                return this.partIDField;
            }
            set
            {
                this.partIDField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("shortName")]
        public string PartShortName
        {
            get
            {
                return this.partShortNameField;
            }
            set
            {
                this.partShortNameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("quantity")]
        public int QuantityField
        {
            get
            {
                return this.m_quantity;
            }
            set
            {
                this.m_quantity = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("annot")]
        public string Annotation
        {
            get
            {
                return this.annotationField;
            }
            set
            {
                this.annotationField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("privaRoID")]
        public string privaRoID
        {
            get
            {
                return this.privaroIDfield;
            }
            set
            {
                this.privaroIDfield = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("privaRoGUID")]
        public string PrivaRoGUID
        {
            get
            {
                return this.privaRoGUIDField;
            }
            set
            {
                this.privaRoGUIDField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("orderNr")]
        public string OrderNrField
        {
            get
            {
                return this.orderNrField;
            }
            set
            {
                this.orderNrField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("cadID")]
        public string CadId
        {
            get
            {
                return this.cadidfield;
            }
            set
            {
                this.cadidfield = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("cadFile")]
        public string CadFile
        {
            get
            {
                return this.cadfilefield;
            }
            set
            {
                this.cadfilefield = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("property")]
        public string Property
        {
            get
            {
                return this.propertyfield;
            }
            set
            {
                this.propertyfield = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("building")]
        public string Building
        {
            get
            {
                return this.buildingfield;
            }
            set
            {
                this.buildingfield = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("zone")]
        public string Zone
        {
            get
            {
                return this.zonefield;
            }
            set
            {
                this.zonefield = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("level")]
        public string Level
        {
            get
            {
                return this.levelfield;
            }
            set
            {
                this.levelfield = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("space")]
        public string Space
        {
            get
            {
                return this.spacefield;
            }
            set
            {
                this.spacefield = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("systemname")]
        public string Systemname
        {
            get
            {
                return this.systemnamefield;
            }
            set
            {
                this.systemnamefield = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("systemtype")]
        public string SystemType
        {
            get
            {
                return this.systemtypefield;
            }
            set
            {
                this.systemtypefield = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("LVNr")]
        public string LVNrField
        {
            get
            {
                return this.lVNrField;
            }
            set
            {
                this.lVNrField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("checkTech")]
        public System.Collections.Generic.List<CheckTech> checkTech
        {
            get
            {
                return this.checkTechField;
            }
            set
            {
                this.checkTechField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayAttribute("barcodes", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("barcode", typeof(Barcode), Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
        public System.Collections.Generic.List<Barcode> BarCode
        {
            get
            {
                return this.barcodesField;
            }
            set
            {
                this.barcodesField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("isolation", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Isolation Isolation
        {
            get
            {
                return this.isolationField;
            }
            set
            {
                this.isolationField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayAttribute("connections", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("conn", typeof(Connection), Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
        public System.Collections.Generic.List<Connection> Connections
        {
            get
            {
                return this.connectionsField;
            }
            set
            {
                this.connectionsField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayAttribute("airturns", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("airturn", typeof(Airturn))]
        public System.Collections.Generic.List<Airturn> AirturnsField
        {
            get
            {
                return this.airturnsField;
            }
            set
            {
                this.airturnsField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayAttribute("cuttings", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("cutting", typeof(Cutting))]
        public System.Collections.Generic.List<Cutting> CuttingsField
        {
            get
            {
                return this.cuttingsField;
            }
            set
            {
                this.cuttingsField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayAttribute("productionHistory", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("history", typeof(ProductionHistory), Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
        public System.Collections.Generic.List<ProductionHistory> ProductionHistory
        {
            get
            {
                return this.productionHistoryField;
            }
            set
            {
                this.productionHistoryField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("area", typeof(Area), Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
        [System.Xml.Serialization.XmlArrayAttribute("areas", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Collections.Generic.List<Area> Areas
        {
            get
            {
                return this.areasField;
            }
            set
            {
                this.areasField = value;
            }
        }

        [System.Xml.Serialization.XmlArrayItemAttribute("param", typeof(Param), Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = false)]
        [System.Xml.Serialization.XmlArrayAttribute("parameters", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Collections.Generic.List<Param> Parameters
        {
            get { return this.parametersField; }
            set { this.parametersField = value; }
        }

        [System.Xml.Serialization.XmlArrayAttribute("standards", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("standard", typeof(Standard))]
        public System.Collections.Generic.List<Standard> StandardField
        {
            get
            {
                return this.standardField;
            }
            set
            {
                this.standardField = value;
            }
        }

        /// <summary>
        /// Status of the newest history entry; a position without history is not ordered.
        /// </summary>
        public string GetLatestProductionHistory()
        {
            privaRo.ProductionHistory latest = null;
            foreach (privaRo.ProductionHistory history in this.productionHistoryField ?? new System.Collections.Generic.List<privaRo.ProductionHistory>())
            {
                if (latest == null || history.ExportDate >= latest.ExportDate)
                    latest = history;
            }
            return (latest == null ? privaRo.ProductionHistory.orderStatus.notOrdered : latest.Status).ToString();
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class Barcode
    {

        private barcodeType barcodetypeField;

        private string subtypeField;

        private string valueField;

        [System.Xml.Serialization.XmlAttributeAttribute("type")]
        public barcodeType BarCodeType
        {
            get
            {
                return this.barcodetypeField;
            }
            set
            {
                this.barcodetypeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("subtype")]
        public string BarCodeSubType
        {
            get
            {
                return this.subtypeField;
            }
            set
            {
                this.subtypeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("value")]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }

        
        public enum barcodeType
        {

            qrTag,
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class Area
    {

        private string standardField;

        private double form;

        private double kanal;

        private double iso;

        [System.Xml.Serialization.XmlAttributeAttribute("standard")]
        public string Standard
        {
            get
            {
                return this.standardField;
            }
            set
            {
                this.standardField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("form")]
        public double Form
        {
            get
            {
                return this.form;
            }
            set
            {
                this.form = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("kanal")]
        public double Kanal
        {
            get
            {
                return this.kanal;
            }
            set
            {
                this.kanal = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("iso")]
        public double Iso
        {
            get
            {
                return this.iso;
            }
            set
            {
                this.iso = value;
            }
        }

        public enum areaStandard
        {

            DINVOB,

            OeNorm,

            EN14239,
        }
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class ProductionHistory
    {

        private orderStatus statusField;

        private System.DateTime exportDateField;

        [System.Xml.Serialization.XmlAttributeAttribute("status")]
        public orderStatus Status
        {
            get
            {
                return this.statusField;
            }
            set
            {
                this.statusField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("date")]
        public System.DateTime ExportDate
        {
            get
            {
                return this.exportDateField;
            }
            set
            {
                this.exportDateField = value;
            }
        }

        public enum orderStatus
        {

            CADexported,

            privaRoImported,

            privaRoOrdered,

            winKlimaxImported,

            winKlimaxProduced,

            winKlimaxControlled,

            winKlimaxLoaded,

            winKlimaxDelivered,

            winKlimaxMounted,

            winKlimaxPressureTested,

            winKlimaxInvoiced,

            notOrdered,

            ordered,
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class Param
    {

        private string nameField;

        private string valueField;

        [System.Xml.Serialization.XmlAttributeAttribute("name")]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("val")]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class Isolation
    {

        private string typeField;

        private double gaugeField;

        private insulationSide sideField;

        [System.Xml.Serialization.XmlAttributeAttribute("type")]
        public string InsulationType
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("thickness")]
        public double Gauge
        {
            get
            {
                return this.gaugeField;
            }
            set
            {
                this.gaugeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("side")]
        public insulationSide InsulationSide
        {
            get
            {
                return this.sideField;
            }
            set
            {
                this.sideField = value;
            }
        }

        public enum insulationSide
        {

            none,

            @in,

            @out,
        }
    }


    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class Connection
    {

        private int numberField;

        private string keyField;

        private bool deviceField;

        private double heightField;

        private double widthField;

        private bool fitlengthField;

        private double diameterField;

        [System.Xml.Serialization.XmlAttributeAttribute("nr")]
        public int Number
        {
            get
            {
                return this.numberField;
            }
            set
            {
                this.numberField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("key")]
        public string Key
        {
            get
            {
                return this.keyField;
            }
            set
            {
                this.keyField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("device")]
        public bool Device
        {
            get
            {
                return this.deviceField;
            }
            set
            {
                this.deviceField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("height")]
        public double Height
        {
            get
            {
                return this.heightField;
            }
            set
            {
                this.heightField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("width")]
        public double Width
        {
            get
            {
                return this.widthField;
            }
            set
            {
                this.widthField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("fitlength")]
        public bool FitLength
        {
            get
            {
                return this.fitlengthField;
            }
            set
            {
                this.fitlengthField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("diameter")]
        public double Diameter
        {
            get
            {
                return this.diameterField;
            }
            set
            {
                this.diameterField = value;
            }
        }
    }
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class Order
    {

        private OrderedBy orderedByField;

        private Supplier supplierField;

        private Advisor advisorField;

        private string nrField;

        private string nameField;

        private string idField;

        private string guidField;

        private string commissionField;

        private System.DateTime deliveryDateField;

        private string deliveryNoteField;


        [System.Xml.Serialization.XmlElementAttribute("orderedBy")]
        
        public OrderedBy orderedBy
        {
            get
            {
                return this.orderedByField;
            }
            set
            {
                this.orderedByField = value;
                
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("supplier")]
        public Supplier supplier
        {
            get
            {
                return this.supplierField;
            }
            set
            {
                this.supplierField = value;
                
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("advisor")]
        public Advisor advisor
        {
            get
            {
                return this.advisorField;
            }
            set
            {
                this.advisorField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("nr")]
        public string OrderNumberField
        {
            get
            {
                return this.nrField;
            }
            set
            {
                this.nrField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("name")]
        public string OrderName
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("id")]
        public string OrderID
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("guid")]
        public string OrderGUID
        {
            get
            {
                return this.guidField;
            }
            set
            {
                this.guidField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("commission")]
        public string commission
        {
            get
            {
                return this.commissionField;
            }
            set
            {
                this.commissionField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "date")]
        public System.DateTime deliveryDate
        {
            get
            {
                return this.deliveryDateField;
            }
            set
            {
                this.deliveryDateField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("deliveryNote")]
        public string deliveryNote
        {
            get
            {
                return this.deliveryNoteField;
            }
            set
            {
                this.deliveryNoteField = value;
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class OrderedBy
    {

        private string accountField;

        private string companyField;

        private string cityField;

        private string streetField;

        private string countryField;

        private string phoneField;

        private string emailField;

        [System.Xml.Serialization.XmlAttributeAttribute("account")]
        public string OrderedByAccount
        {
            get
            {
                return this.accountField;
            }
            set
            {
                this.accountField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("company")]
        public string OrderedByCompany
        {
            get
            {
                return this.companyField;
            }
            set
            {
                this.companyField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("city")]
        public string OrderedByCity
        {
            get
            {
                return this.cityField;
            }
            set
            {
                this.cityField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("street")]
        public string OrderedByStreet
        {
            get
            {
                return this.streetField;
            }
            set
            {
                this.streetField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("country")]
        public string OrderedByCountry
        {
            get
            {
                return this.countryField;
            }
            set
            {
                this.countryField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("phone")]
        public string OrderedByPhone
        {
            get
            {
                return this.phoneField;
            }
            set
            {
                this.phoneField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("email")]
        public string OrderedByEmail
        {
            get
            {
                return this.emailField;
            }
            set
            {
                this.emailField = value;
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class Supplier
    {

        private string accountField;

        private string companyField;

        private string cityField;

        private string streetField;

        [System.Xml.Serialization.XmlAttributeAttribute("account")]
        public string SupplierAccount
        {
            get
            {
                return this.accountField;
            }
            set
            {
                this.accountField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("company")]
        public string SupplierCompany
        {
            get
            {
                return this.companyField;
            }
            set
            {
                this.companyField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("city")]
        public string SupplierCity
        {
            get
            {
                return this.cityField;
            }
            set
            {
                this.cityField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("street")]
        public string SupplierStreet
        {
            get
            {
                return this.streetField;
            }
            set
            {
                this.streetField = value;
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class Advisor
    {

        private TechAdvisor techAdvisorField;

        private CommAdvisor commAdvisorField;

        [System.Xml.Serialization.XmlElementAttribute("techAdvisor")]
        public TechAdvisor techAdvisor
        {
            get
            {
                return this.techAdvisorField;
            }
            set
            {
                this.techAdvisorField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("commAdvisor")]
        public CommAdvisor commAdvisor
        {
            get
            {
                return this.commAdvisorField;
            }
            set
            {
                this.commAdvisorField = value;
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class TechAdvisor
    {

        private string shortField;

        private string nameField;

        private string mailField;

        private string phoneField;

        [System.Xml.Serialization.XmlAttributeAttribute("short")]
        public string TechAdvisorAlias
        {
            get
            {
                return this.shortField;
            }
            set
            {
                this.shortField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("name")]
        public string TechAdvisorName
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("mail")]
        public string TechAdvisorEMail
        {
            get
            {
                return this.mailField;
            }
            set
            {
                this.mailField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("phone")]
        public string TechAdvisorPhone
        {
            get
            {
                return this.phoneField;
            }
            set
            {
                this.phoneField = value;
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class CommAdvisor
    {

        private string shortField;

        private string nameField;

        private string mailField;

        private string phoneField;

        [System.Xml.Serialization.XmlAttributeAttribute("short")]
        public string CommAdvisorAlias
        {
            get
            {
                return this.shortField;
            }
            set
            {
                this.shortField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("name")]
        public string CommAdvisorName
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("mail")]
        public string CommAdvisorEmail
        {
            get
            {
                return this.mailField;
            }
            set
            {
                this.mailField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("phone")]
        public string CommAdvisorPhone
        {
            get
            {
                return this.phoneField;
            }
            set
            {
                this.phoneField = value;
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class CheckTech
    {

        private System.Collections.Generic.List<TechAddwork> addworksField;

        private PressureClass pressureClassField;


        private string normIDField;

        [System.Xml.Serialization.XmlArrayItemAttribute("addwork", typeof(TechAddwork))]
        [System.Xml.Serialization.XmlArrayAttribute("addworks", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.Collections.Generic.List<TechAddwork> addworks
        {
            get
            {
                return this.addworksField;
            }
            set
            {
                this.addworksField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("pressureClass")]
        public PressureClass pressureClass
        {
            get
            {
                return this.pressureClassField;
            }
            set
            {
                this.pressureClassField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("normID")]
        public string normID
        {
            get
            {
                return this.normIDField;
            }
            set
            {
                this.normIDField = value;
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class TechAddwork
    {

        private string typeField;

        private int valField;

        [System.Xml.Serialization.XmlAttributeAttribute("type")]
        public string type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("val")]
        public int val
        {
            get
            {
                return this.valField;
            }
            set
            {
                this.valField = value;
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class PressureClass
    {

        private string idField;

        private string nameField;

        [System.Xml.Serialization.XmlAttributeAttribute("id")]
        public string PressureId
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("name")]
        public string PressureName
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class Airturn
    {

        private System.Collections.Generic.List<Airturnpos> airturnposField;

        private int slabField;

        [System.Xml.Serialization.XmlElementAttribute("airturnpos")]
        public System.Collections.Generic.List<Airturnpos> airturnpos
        {
            get
            {
                return this.airturnposField;
            }
            set
            {
                this.airturnposField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("slab")]
        public int slab
        {
            get
            {
                return this.slabField;
            }
            set
            {
                this.slabField = value;
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class Airturnpos
    {
        private int numberField;
        private double valField;

        [System.Xml.Serialization.XmlAttributeAttribute("number")]
        public int AirturnposNumber
        {
            get
            {
                return this.numberField;
            }
            set
            {
                this.numberField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("val")]
        public double AirturnposVal
        {
            get
            {
                return this.valField;
            }
            set
            {
                this.valField = value;
            }
        }
    }
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class Cutting
    {

        private int sideField;

        private string shapeField;

        private int countField;

        private double widthField;

        private double heightField;

        private double distField;

        private double cxField;

        private double cyField;

        [System.Xml.Serialization.XmlAttributeAttribute("side")]
        public int Side
        {
            get
            {
                return this.sideField;
            }
            set
            {
                this.sideField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("shape")]
        public string Shape
        {
            get
            {
                return this.shapeField;
            }
            set
            {
                this.shapeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("count")]
        public int Count
        {
            get
            {
                return this.countField;
            }
            set
            {
                this.countField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("width")]
        public double Width
        {
            get
            {
                return this.widthField;
            }
            set
            {
                this.widthField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("height")]
        public double Height
        {
            get
            {
                return this.heightField;
            }
            set
            {
                this.heightField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("dist")]
        public double Dist
        {
            get
            {
                return this.distField;
            }
            set
            {
                this.distField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("cx")]
        public double CX
        {
            get
            {
                return this.cxField;
            }
            set
            {
                this.cxField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("cy")]
        public double CY
        {
            get
            {
                return this.cyField;
            }
            set
            {
                this.cyField = value;
            }
        }
    }
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class Standard
    {

        private string normIDField;

        private double minEdgeLengthField;

        private double maxEdgeLengthField;

        private double maxLengthField;

        private double extentField;

        [System.Xml.Serialization.XmlAttributeAttribute("normID")]
        public string NormID
        {
            get
            {
                return this.normIDField;
            }
            set
            {
                this.normIDField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("minEdgeLength")]
        public double MinEdgeLength
        {
            get
            {
                return this.minEdgeLengthField;
            }
            set
            {
                this.minEdgeLengthField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("maxEdgeLength")]
        public double MaxEdgeLength
        {
            get
            {
                return this.maxEdgeLengthField;
            }
            set
            {
                this.maxEdgeLengthField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("maxLength")]
        public double MaxLength
        {
            get
            {
                return this.maxLengthField;
            }
            set
            {
                this.maxLengthField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("extent")]
        public double Extent
        {
            get
            {
                return this.extentField;
            }
            set
            {
                this.extentField = value;
            }
        }
    }
}
