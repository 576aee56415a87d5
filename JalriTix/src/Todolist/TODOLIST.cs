using System.Xml.Serialization;

namespace JalriTix.Todolist
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class TODOLIST : taskType1
    {

        private TODOLISTCATEGORY[] cATEGORYField;

        private TODOLISTSTATUS[] sTATUSField;

        private TODOLISTPERSON[] pERSONField;

        private TODOLISTALLOCATEDBY[] aLLOCATEDBYField;

        private TODOLISTVERSION[] vERSIONField;

        private string pROJECTNAMEField;

        private string nEXTUNIQUEIDField;

        private string lASTMODIFIEDField;

        private string fILEVERSIONField;

        private string fILENAMEField;

        private string fILEFORMATField;

        private string eARLIESTDUEDATEField;

        private string cUSTOMCOMMENTSTYPEField;

        [System.Xml.Serialization.XmlElementAttribute("CATEGORY", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public TODOLISTCATEGORY[] CATEGORY
        {
            get
            {
                return this.cATEGORYField;
            }
            set
            {
                this.cATEGORYField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("STATUS", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public TODOLISTSTATUS[] STATUS
        {
            get
            {
                return this.sTATUSField;
            }
            set
            {
                this.sTATUSField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("PERSON", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public TODOLISTPERSON[] PERSON
        {
            get
            {
                return this.pERSONField;
            }
            set
            {
                this.pERSONField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("ALLOCATEDBY", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public TODOLISTALLOCATEDBY[] ALLOCATEDBY
        {
            get
            {
                return this.aLLOCATEDBYField;
            }
            set
            {
                this.aLLOCATEDBYField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("VERSION", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public TODOLISTVERSION[] VERSION
        {
            get
            {
                return this.vERSIONField;
            }
            set
            {
                this.vERSIONField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PROJECTNAME
        {
            get
            {
                return this.pROJECTNAMEField;
            }
            set
            {
                this.pROJECTNAMEField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string NEXTUNIQUEID
        {
            get
            {
                return this.nEXTUNIQUEIDField;
            }
            set
            {
                this.nEXTUNIQUEIDField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string LASTMODIFIED
        {
            get
            {
                return this.lASTMODIFIEDField;
            }
            set
            {
                this.lASTMODIFIEDField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FILEVERSION
        {
            get
            {
                return this.fILEVERSIONField;
            }
            set
            {
                this.fILEVERSIONField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FILENAME
        {
            get
            {
                return this.fILENAMEField;
            }
            set
            {
                this.fILENAMEField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FILEFORMAT
        {
            get
            {
                return this.fILEFORMATField;
            }
            set
            {
                this.fILEFORMATField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EARLIESTDUEDATE
        {
            get
            {
                return this.eARLIESTDUEDATEField;
            }
            set
            {
                this.eARLIESTDUEDATEField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string CUSTOMCOMMENTSTYPE
        {
            get
            {
                return this.cUSTOMCOMMENTSTYPEField;
            }
            set
            {
                this.cUSTOMCOMMENTSTYPEField = value;
            }
        }
    }
}
