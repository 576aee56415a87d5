using System;
using System.Collections.Generic;
using System.Linq;

namespace JalriTix.Cad.Acd.RegDL.Register
{
    /// <summary>
    /// this class defines a written out Register Entry
    /// </summary>
    public class RegisterObject
    {
        private bool startup = false;
        private bool unregister = false;
        /// <summary>
        /// These four flags are serialized with each entry. Only force defaults to true.
        /// </summary>
        private bool force = true;
        private bool log = false;

        private string _localname = null;
        private string _globalname = null;
        private string _grpname = null;

        /// <summary>
        /// gets or sets the startup behavior of the registration object class
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("startup")]
        public bool Startup
        {
            set{startup = value;}
            get { return startup; }
        }

        /// <summary>
        /// gets or sets the unregister behavior of the registration object class
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("unregister")]
        public bool Unregister
        {
            set{unregister = value;}
            get { return unregister; }
        }

        /// <summary>
        /// gets or sets the force behavior of the registration object class
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("force")]
        public bool Force
        {
            set{force = value;}
            get{return force;}
        }

        /// <summary>
        /// gets or sets the log behavior of the registration object class
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("log")]
        public bool Log
        {
            set{log = value;}
            get{return log;}
        }

        /// <summary>
        /// gets or sets the localname behavior of the registration object class
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("localname")]
        public string LocalName
        {
            set{_localname = value;}
            get{return _localname;}
        }

        /// <summary>
        /// gets or sets the globalname behavior of the registration object class
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("globalname")]
        public string GlobalName
        {
            set{_globalname = value;}
            get{return _globalname;}
        }

        /// <summary>
        /// gets or sets the groupname.The class can nest items creating subclasses
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("grpname")]
        public string GroupName
        {
            set{_grpname = value;}
            get{return _grpname;}
        }
        /// <summary>
        /// Menu label: the global name with the group removed, dots stripped first for dotted
        /// groups. Group "Tools.Xref" with global "ToolsXrefAttach" gives "Attach". Group "Tools"
        /// with "ToolsAttach" gives "Attach". A null group or global name throws.
        /// </summary>
        public string GetGlobalCommandName()
        {
            string retVal = _globalname;
            // On this framework Contains(char) is the LINQ extension, hence the System.Linq
            // import.
            if (_grpname.Contains('.'))
            {
                string newgroup = _grpname.Replace(".", "");
                if (_globalname.Contains(newgroup))
                {
                    retVal = _globalname.Replace(newgroup, "");
                }
            }
            else
            {
                // Replace removes every occurrence, not only a prefix: group "Ab" with global
                // "AbCdAb" gives "Cd".
                retVal = _globalname.Replace(_grpname, "");
            }
            return retVal;
        }
    }

    /// <summary>
    /// globalname class handling
    /// </summary>
    public class myGlobalCommandNameComparer: System.Collections.IComparer
    {
        /// <summary>
        /// Orders by GlobalName using Comparer.Default, which is culture-sensitive with the current
        /// culture; null sorts first. Items that are not RegisterObject throw InvalidCastException.
        /// </summary>
        public int Compare(Object x, Object y)
        {
            RegisterObject myRegObj1 = (RegisterObject)x;
            RegisterObject myRegObj2 = (RegisterObject)y;

            return System.Collections.Comparer.Default.Compare(myRegObj1.GlobalName, myRegObj2.GlobalName);
        }
    }
}
