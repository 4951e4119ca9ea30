namespace Esnek.BLL.WebControls
{
    /// <summary>
    /// Settings of the page-name editor: the character that replaces whitespace, whether names are
    /// lower-cased, whether the "keep updated" choice is shown, and the pattern/value pairs handed
    /// to the client-side edit button.
    /// </summary>
    public class NameEditorElement
    {
        public NameEditorElement()
        {
            Replacements = new PatternValueCollection();
        }

        public char WhitespaceReplacement { get; set; }
        public bool ShowKeepUpdated { get; set; }
        public bool ToLower { get; set; }
        public PatternValueCollection Replacements { get; private set; }
    }
}
