// Missing part of the XAML loader: the node kinds that XamlNode.cs and Parser.cs switch on,
// and the document-end node that Parser.LoadCore raises last.
namespace RalnoVia.Serialization
{
    public enum XamlNodeType
    {
        Unknown,
        DocumentStart,
        DocumentEnd,
        ElementStart,
        ElementEnd,
        EndAttributes,
        EndStartElement,
        Property,
        PropertyComplexStart,
        PropertyComplexEnd,
        PropertyArrayStart,
        PropertyArrayEnd,
        PropertyIListStart,
        PropertyIListEnd,
        PropertyIDictionaryStart,
        PropertyIDictionaryEnd,
        LiteralContent,
        Text,
        ClrEvent,
        DefAttribute,
        DefTag,
        UnknownAttribute,
        UnknownTagStart,
        UnknownTagEnd,
        IncludeTag,
        Language,
        PIMapping,
        XmlnsProperty,
        ProcessingInstruction,
        Comment
    }

    public class XamlDocumentEndNode : XamlNode
    {
        public XamlDocumentEndNode(int lineNumber, int linePosition, int depth)
        : base(XamlNodeType.DocumentEnd, lineNumber, linePosition, depth)
        {
        }
    }
}
