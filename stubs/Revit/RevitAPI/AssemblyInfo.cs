// The UI part of the Revit stand-in (RevitAPIUI) reaches the document's internals, as Revit's own UI does.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("RevitAPIUI")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("RevitHost")]
