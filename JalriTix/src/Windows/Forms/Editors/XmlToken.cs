/*
 * One token of XML text: its string, its start index in the source text and its token type.
 */
using System;

namespace JalriTix.Windows.Forms.Editors
{
    public class XmlToken
    {
        private string text;
        private int Start;
        private XmlTokenType tokentype;

        public string Text { get => this.text; set => this.text = value; }
        /// <summary>
        /// Index is backed by the field named Start; both names refer to the same position.
        /// </summary>
        public int Index { get => this.Start; set => this.Start = value; }
        public XmlTokenType Type { get => this.tokentype; set => this.tokentype = value; }
    }
}
