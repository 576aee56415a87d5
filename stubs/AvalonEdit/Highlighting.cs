// Stand-in for ICSharpCode.AvalonEdit.Highlighting and .Xshd: only what JalriTix.Calc.UI calls (loading a syntax
// definition from an .xshd file, by its name); compile-only, WPF cannot run under Mono.
using System.Xml;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public interface IHighlightingDefinition
    {
        string Name { get; }
    }

    public interface IHighlightingDefinitionReferenceResolver
    {
    }

    public class HighlightingManager : IHighlightingDefinitionReferenceResolver
    {
        public static HighlightingManager Instance { get; } = new HighlightingManager();
    }

    public static class HighlightingLoader
    {
        public static XshdSyntaxDefinition LoadXshd(XmlReader reader)
        {
            // Reads only the root's name here; AvalonEdit's loader parses the whole definition.
            reader.MoveToContent();
            return new XshdSyntaxDefinition { Name = reader.GetAttribute("name") };
        }

        public static IHighlightingDefinition Load(XshdSyntaxDefinition syntaxDefinition, IHighlightingDefinitionReferenceResolver resolver)
        {
            return new Definition(syntaxDefinition.Name);
        }

        private class Definition : IHighlightingDefinition
        {
            public Definition(string name)
            {
                Name = name;
            }

            public string Name { get; }
        }
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    public class XshdSyntaxDefinition
    {
        public string Name { get; set; }
    }
}
