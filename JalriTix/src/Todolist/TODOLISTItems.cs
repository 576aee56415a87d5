using System.Xml.Serialization;

namespace JalriTix.Todolist
{
    /// <summary>
    /// A task of the list: its attributes and its sub tasks
    /// </summary>
    public class taskType1
    {
        [XmlElement("TASK", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public taskType1[] TASK { get; set; }

        [XmlAttribute()]
        public string TITLE { get; set; }

        [XmlAttribute()]
        public string ID { get; set; }
    }

    /// <summary>
    /// An entry of one of the list's pick lists; the element's text is its value
    /// </summary>
    public class TODOLISTENTRY
    {
        [XmlText()]
        public string Value { get; set; }
    }

    public class TODOLISTCATEGORY : TODOLISTENTRY { }

    public class TODOLISTSTATUS : TODOLISTENTRY { }

    public class TODOLISTPERSON : TODOLISTENTRY { }

    public class TODOLISTALLOCATEDBY : TODOLISTENTRY { }

    public class TODOLISTVERSION : TODOLISTENTRY { }
}
