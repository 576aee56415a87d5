/*
 * Empty internal class with only a parameterless, empty constructor.
 */
namespace Belmevex.Suite.RVT.Modules.PfvManager
{
    internal class CommandHandler
    {
        public CommandHandler()
        {

        }
    }
}
