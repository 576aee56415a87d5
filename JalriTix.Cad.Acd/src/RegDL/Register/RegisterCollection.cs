using System;
using System.Collections;
using System.Collections.Generic;

namespace JalriTix.Cad.Acd.RegDL.Register
{
    /// <summary>
    /// this class is used to store collections
    /// </summary>
    [System.Xml.Serialization.XmlRoot(ElementName="regobjectcollection",
        Namespace="",
        IsNullable=false)]
    public class RegisterCollection 
    {
        /// <summary>
        /// An untyped ArrayList, so the XmlArrayItem Type below is what tells the serializer each
        /// element is a RegisterObject, written as &lt;regobjects&gt;&lt;regobject&gt;...
        /// </summary>
        private ArrayList _regobjects;

        /// <summary>
        /// gets or sets the registration objects of the registercollection object class
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute(ElementName="regobjects",
            IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute(ElementName="regobject",
            Type=typeof(RegisterObject))]
        public ArrayList RegisterObjects
        {
            set { _regobjects = value; }
            get { return _regobjects; }
        }

        /// <summary>
        /// The list always starts non-null, so callers can Add or AddRange without a check.
        /// </summary>
        public RegisterCollection()
        {
            _regobjects = new ArrayList();
        }

        /// <summary>
        /// Sorts in place; ArrayList.Sort is not stable, so entries that compare equal may swap.
        /// </summary>
        public void Sort(IComparer comp)
        {
            _regobjects.Sort(comp);
        }
    }
}
