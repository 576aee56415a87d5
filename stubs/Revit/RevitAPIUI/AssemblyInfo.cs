// The Revit host program (stubs/Revit.Host) reads what the UI stand-in recorded (ribbon, posted commands, raised events).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("RevitHost")]
