/*
 * Declares ClassifierUIHandler, a class with no members.
 */
namespace JalriTix.Rvt.AIA.Editor.UI.Classifier
{
    public class ClassifierUIHandler
    {
    }
}
