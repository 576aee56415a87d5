// The tests call the work behind the licence gate (the Calc and privaRo command handlers are internal).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Belmevex.Suite.Tests")]
