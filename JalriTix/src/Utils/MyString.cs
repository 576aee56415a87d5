/*
 * Wraps a single changeable string in a reference type with one Text property.
 */
namespace JalriTix.Utils
{
    public class MyString
    {
        private string txt;
        public string Text { get => txt; set => txt = value; }
    }

}
