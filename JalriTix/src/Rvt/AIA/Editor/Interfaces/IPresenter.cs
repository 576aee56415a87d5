using System.Collections.Generic;
using JalriTix.Rvt.AIA.Editor.Lib;
using JalriTix.Utils;

namespace JalriTix.Rvt.AIA.Editor.Interfaces
{
    /// <summary>
    /// The AIA editor's presenter as its view and the enum converter of the property grid see it.
    /// </summary>
    public interface IPresenter
    {
        List<ObjectContainer> GetObjectContainers();
        List<string> GetSupportedValuesForEnum(string displayname);
        bool IsFreeTextEnabled(string displayname);
        void UpdateExternalProperties(List<PropertyRow> prows);
    }
}
