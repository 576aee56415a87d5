using System.Collections.Generic;
using JalriTix.Utils;

namespace JalriTix.Rvt.AIA.Editor.Interfaces
{
    /// <summary>
    /// The AIA editor's view: shows one property row per element.
    /// </summary>
    public interface IView
    {
        void SetSupportedItemProperties(List<PropertyRow> lstRow);
    }
}
