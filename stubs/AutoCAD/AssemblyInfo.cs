// Stand-in for AutoCAD: the host program (stubs/AutoCAD.Host) and the tests drive the editor's input and the
// command queue, which the real host keeps to itself.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("AcadHost")]
[assembly: InternalsVisibleTo("Belmevex.Suite.Tests")]
