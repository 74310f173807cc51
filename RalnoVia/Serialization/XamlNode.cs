/*
 * Defines a family of node classes that describe parsed markup, one class per kind of item:
 * document start, elements, attributes, events, properties, collection properties, text, literal
 * content, comments, processing instructions and namespace mappings. Each node derives from
 * XamlNode, which holds a XamlNodeType token, a nesting depth and a source line and column. Each
 * subclass passes its own token to the base constructor and adds read-only data of its own.
 * Attribute-like nodes share a string value through XamlAttributeNode. The property nodes share a
 * member reference, assembly, declaring type and property type through
 * XamlPropertyComplexStartNode. Within these classes, fields are set only in constructors, except
 * LineNumber and LinePosition, which have public setters.
 */
using System;
using System.Xml;
using System.Reflection;

namespace RalnoVia.Serialization
{
    /// <summary>
    /// Base of every node. The token is fixed at construction because Token has no setter, so code
    /// that branches on Token can rely on it matching the subclass that created the node.
    /// </summary>
    public class XamlNode
    {
        /// <summary>
        /// The kind of node; it is Unknown when the three-argument constructor is used.
        /// </summary>
        protected XamlNodeType      _token;
        /// <summary>
        /// Nesting level supplied by whoever builds the node; nothing here checks or derives it.
        /// </summary>
        protected int               _depth;
        protected int               _lineNumber;
        protected int               _linePosition;

        /// <summary>
        /// Leaves the token as XamlNodeType.Unknown. No subclass here uses this overload; each one
        /// calls the token-taking constructor below.
        /// </summary>
        public XamlNode(int lineNumber, int linePosition, int depth)
        {
            _token          = XamlNodeType.Unknown;
            _lineNumber     = lineNumber;
            _linePosition   = linePosition;
            _depth          = depth;
        }

        public XamlNode(XamlNodeType token, int lineNumber, int linePosition, int depth)
        {
            _token          = token;
            _lineNumber     = lineNumber;
            _linePosition   = linePosition;
            _depth          = depth;
        }

        /// <summary>
        /// Read-only, unlike the line and position properties, so a node's nesting level cannot
        /// change after it is built.
        /// </summary>
        public int Depth
        {
            get { return _depth; }
        }

        /// <summary>
        /// Can be reassigned after construction, so a reported location may differ from the one the
        /// node was created with.
        /// </summary>
        public int LineNumber
        {
            get { return _lineNumber; }
            set { _lineNumber = value; }
        }

        public int LinePosition
        {
            get { return _linePosition; }
            set { _linePosition = value; }
        }

        public XamlNodeType Token
        {
            get { return _token; }
        }
    }

    /// <summary>
    /// The constructor is protected, so only subclasses create these. Each subclass fixes the token
    /// and decides what the shared Value string means.
    /// </summary>
    public class XamlAttributeNode : XamlNode
    {
        protected string            _value;

        protected XamlAttributeNode(XamlNodeType token, int lineNumber, int linePosition, int depth, string value)
        : base(token, lineNumber, linePosition, depth)
        {
            _value          = value;
        }

        /// <summary>
        /// Its meaning depends on the subclass. For XamlDefTagNode it is the tag name passed as
        /// defTagName, not an attribute value.
        /// </summary>
        public string Value
        {
            get { return _value; }
        }
    }

    /// <summary>
    /// Pairs the event's name and reflected EventInfo with the attribute text in Value.
    /// </summary>
    public class XamlClrEventNode : XamlAttributeNode
    {
        protected string            _eventName;
        /// <summary>
        /// Stored as given; nothing here checks that it matches _eventName or is non-null.
        /// </summary>
        protected EventInfo         _eventInfo;

        public XamlClrEventNode(int lineNumber, int linePosition, int depth, string eventName, EventInfo eventInfo, string value)
        : base(XamlNodeType.ClrEvent, lineNumber, linePosition, depth, value)
        {
            _eventName      = eventName;
            _eventInfo      = eventInfo;
        }

        public EventInfo EventInfo
        {
            get { return _eventInfo; }
        }

        public string EventName
        {
            get { return _eventName; }
        }
    }

    /// <summary>
    /// A named attribute. Name holds the attribute name, and the inherited Value holds its text.
    /// </summary>
    public class XamlDefAttributeNode : XamlAttributeNode
    {
        protected string            _name;

        public XamlDefAttributeNode(int lineNumber, int linePosition, int depth, string name, string value)
        : base(XamlNodeType.DefAttribute, lineNumber, linePosition, depth, value)
        {
            _name           = name;
        }

        public string Name
        {
            get { return _name; }
        }
    }

    /// <summary>
    /// Its Value is the tag name, because the constructor forwards defTagName into the base value
    /// slot.
    /// </summary>
    public class XamlDefTagNode : XamlAttributeNode
    {
        /// <summary>
        /// Copied from the caller at construction; it is not read from _xmlReader.
        /// </summary>
        protected bool              _isEmptyElement;
        protected XmlReader         _xmlReader;

        public XamlDefTagNode(int lineNumber, int linePosition, int depth, bool isEmptyElement, XmlReader xmlReader, string defTagName)
        : base(XamlNodeType.DefTag, lineNumber, linePosition, depth, defTagName)
        {
            _isEmptyElement = isEmptyElement;
            // Stores the caller's reader reference rather than any data read from it, so the
            // reader's position at any later time depends on the caller.
            _xmlReader      = xmlReader;
        }

        public bool IsEmptyElement
        {
            get { return _isEmptyElement; }
        }

        // Do not hold onto this. It will go stale.
        public XmlReader XmlReader
        {
            get { return _xmlReader; }
        }
    }

    /// <summary>
    /// An attribute with only a namespace URI, local name and text, without reflected member data.
    /// </summary>
    public class XamlUnknownAttributeNode : XamlAttributeNode
    {
        protected string            _name;
        protected string            _namespaceUri;

        /// <summary>
        /// The namespace URI comes before the name in the argument list, the reverse of field
        /// order, so positional callers must keep that order.
        /// </summary>
        public XamlUnknownAttributeNode(int lineNumber, int linePosition, int depth, string namespaceUri, string name, string value)
        : base(XamlNodeType.UnknownAttribute, lineNumber, linePosition, depth, value)
        {
            _name           = name;
            _namespaceUri   = namespaceUri;
        }

        public string Name
        {
            get { return _name; }
        }

        public string NamespaceUri
        {
            get { return _namespaceUri; }
        }
    }

    /// <summary>
    /// Opening of an element known only by namespace URI and name. Its closing counterpart,
    /// XamlUnknownTagEndNode, carries neither value.
    /// </summary>
    public class XamlUnknownTagStartNode : XamlNode
    {
        protected string            _namespaceUri;
        protected string            _name;

        /// <summary>
        /// As in XamlUnknownAttributeNode, the namespace URI is the first string argument and the
        /// name the second.
        /// </summary>
        public XamlUnknownTagStartNode(int lineNumber, int linePosition, int depth, string namespaceUri, string name)
        : base(XamlNodeType.UnknownTagStart, lineNumber, linePosition, depth)
        {
            _namespaceUri   = namespaceUri;
            _name           = name;
        }

        public string Name
        {
            get { return _name; }
        }

        public string NamespaceUri
        {
            get { return _namespaceUri; }
        }
    }

    /// <summary>
    /// Holds only position and depth, so any link to its start node has to come from the
    /// surrounding node order or depth.
    /// </summary>
    public class XamlUnknownTagEndNode : XamlNode
    {
        public XamlUnknownTagEndNode(int lineNumber, int linePosition, int depth)
        : base(XamlNodeType.UnknownTagEnd, lineNumber, linePosition, depth)
        {
        }
    }

    public class XamlDocumentStartNode : XamlNode
    {
        public XamlDocumentStartNode(int lineNumber, int linePosition, int depth)
        : base(XamlNodeType.DocumentStart, lineNumber, linePosition, depth)
        {
        }
    }

    /// <summary>
    /// Element opening that keeps the resolved element type and an optional serializer type, plus
    /// an assembly name string.
    /// </summary>
    public class XamlElementStartNode : XamlNode
    {
        protected string            _assemblyName;
        protected Type              _elementType;
        protected Type              _serializerType;

        /// <summary>
        /// TypeFullName is computed from elementType, not taken from the typeFullName argument.
        /// </summary>
        public XamlElementStartNode(int lineNumber, int linePosition, int depth, string assemblyName, string typeFullName, Type elementType, Type serializerType)
        : base(XamlNodeType.ElementStart, lineNumber, linePosition, depth)
        {
            _assemblyName       = assemblyName;
            _elementType        = elementType;
            _serializerType     = serializerType;
        }

        public string AssemblyName
        {
            get { return _assemblyName; }
        }

        public Type ElementType
        {
            get { return _elementType; }
        }

        public Type SerializerType
        {
            get { return _serializerType; }
        }

        /// <summary>
        /// Returns null when no serializer type was given; otherwise it returns Type.FullName, for
        /// example a string of the form Namespace.Name.
        /// </summary>
        public string SerializerTypeFullName
        {
            get
            {
                if (_serializerType == null)
                {
                    return null;
                }
                else
                {
                    return _serializerType.FullName;
                }
            }
        }

        /// <summary>
        /// Computed from the stored element type. It returns null when elementType was null, so
        /// callers must handle a null name.
        /// </summary>
        public string TypeFullName
        {
            get
            {
                if (_elementType == null)
                {
                    return null;
                }
                else
                {
                    return _elementType.FullName;
                }
            }
        }
    }

    public class XamlElementEndNode : XamlNode
    {
        public XamlElementEndNode(int lineNumber, int linePosition, int depth)
        : base(XamlNodeType.ElementEnd, lineNumber, linePosition, depth)
        {
        }
    }

    public class XamlEndAttributesNode : XamlNode
    {
        public XamlEndAttributesNode(int lineNumber, int linePosition, int depth, bool compact)
        : base(XamlNodeType.EndAttributes, lineNumber, linePosition, depth)
        {
        }

        public bool IsCompact
        {
            get { return false; }
        }
    }

    public class XamlEndStartElementNode : XamlNode
    {
        public XamlEndStartElementNode(int lineNumber, int linePosition, int depth)
        : base(XamlNodeType.EndStartElement, lineNumber, linePosition, depth)
        {
        }
    }

    /// <summary>
    /// Keeps the resource URI exactly as passed, without resolving or validating it.
    /// </summary>
    public class XamlIncludeTagNode : XamlNode
    {
        protected string            _resourceUri;

        public XamlIncludeTagNode(int lineNumber, int linePosition, int depth, string resourceUri)
        : base(XamlNodeType.IncludeTag, lineNumber, linePosition, depth)
        {
            _resourceUri    = resourceUri;
        }

        public string ResourceUri
        {
            get { return _resourceUri; }
        }
    }

    /// <summary>
    /// Carries a language string as given; nothing here interprets it.
    /// </summary>
    public class XamlLanguageNode : XamlNode
    {
        protected string            _language;

        public XamlLanguageNode(int lineNumber, int linePosition, int depth, string language)
        : base(XamlNodeType.Language, lineNumber, linePosition, depth)
        {
            _language       = language;
        }

        public string Language
        {
            get { return _language; }
        }
    }

    /// <summary>
    /// Raw content text, stored unchanged.
    /// </summary>
    public class XamlLiteralContentNode : XamlNode
    {
        protected string            _content;

        public XamlLiteralContentNode(int lineNumber, int linePosition, int depth, string content)
        : base (XamlNodeType.LiteralContent, lineNumber, linePosition, depth)
        {
            _content        = content;
        }

        public string Content
        {
            get { return _content; }
        }
    }

    /// <summary>
    /// Maps an XML namespace to a CLR namespace and an assembly name.
    /// </summary>
    public class XamlPIMappingNode : XamlNode
    {
        protected string            _assemblyName;
        protected string            _clrNamespace;
        protected string            _xmlNamespace;

        /// <summary>
        /// Arguments arrive as xmlns, CLR namespace, assembly, while the fields are assigned in the
        /// reverse order. A positional call must follow the parameter order.
        /// </summary>
        public XamlPIMappingNode(int lineNumber, int linePosition, int depth, string xmlnsValue, string clrnsValue, string assyValue)
        : base (XamlNodeType.PIMapping, lineNumber, linePosition, depth)
        {
            _assemblyName   = assyValue;
            _clrNamespace   = clrnsValue;
            _xmlNamespace   = xmlnsValue;
        }

        public string AssemblyName
        {
            get { return _assemblyName; }
        }

        public string ClrNamespace
        {
            get { return _clrNamespace; }
        }

        public string XmlNamespace
        {
            get { return _xmlNamespace; }
        }
    }

    /// <summary>
    /// Shared base for all property nodes. It keeps one member reference of varying runtime type
    /// plus the assembly, declaring type, property type and name.
    /// </summary>
    public class XamlPropertyComplexStartNode : XamlNode
    {
        protected Assembly              _assembly;
        /// <summary>
        /// Holds whichever member object the caller supplied. The typed getters below read it with
        /// the as operator, so at most one of them returns non-null for a given object.
        /// </summary>
        protected object                _dpOrMiOrPiOrFi;
        protected Type                  _declaringType;
        protected Type                  _propType;
        protected string                _propName;

        public XamlPropertyComplexStartNode(int lineNumber, int linePosition, int depth, object dpOrMiOrPiOrFi, Assembly assembly, Type declaringType, Type propType, string propName)
        : this(XamlNodeType.PropertyComplexStart, lineNumber, linePosition, depth, dpOrMiOrPiOrFi, assembly, declaringType, propType, propName)
        {
        }

        /// <summary>
        /// Protected overload so that the array, dictionary, list and simple property subclasses
        /// can set their own token while sharing this field layout.
        /// </summary>
        protected XamlPropertyComplexStartNode(XamlNodeType token, int lineNumber, int linePosition, int depth, object dpOrMiOrPiOrFi, Assembly assembly, Type declaringType, Type propType, string propName)
        : base(token, lineNumber, linePosition, depth)
        {
            _dpOrMiOrPiOrFi = dpOrMiOrPiOrFi;
            _assembly       = assembly;
            _declaringType  = declaringType;
            _propType       = propType;
            _propName       = propName;
        }

        public Assembly Assembly
        {
            get { return _assembly; }
        }

        /// <summary>
        /// Reads FullName directly, so it throws NullReferenceException if the node was built with
        /// a null assembly. It returns the assembly's display name, not a file path.
        /// </summary>
        public string AssemblyName
        {
            get { return _assembly.FullName; }
        }

        /// <summary>
        /// Null unless the stored member is a MethodInfo. For example, a node built with a
        /// PropertyInfo returns null here and returns the PropertyInfo from the PropertyInfo
        /// getter.
        /// </summary>
        public MethodInfo AttachedPropertySetter
        {
            get { return _dpOrMiOrPiOrFi as MethodInfo; }
        }

        /// <summary>
        /// The same as cast, so any other member kind yields null instead of throwing.
        /// </summary>
        public DependencyProperty DependencyProperty
        {
            get { return _dpOrMiOrPiOrFi as DependencyProperty; }
        }

        /// <summary>
        /// The untyped stored object, for callers that test its type themselves.
        /// </summary>
        public object DpOrMiOrPiOrFi
        {
            get { return _dpOrMiOrPiOrFi; }
        }

        public FieldInfo FieldInfo
        {
            get { return _dpOrMiOrPiOrFi as FieldInfo; }
        }

        public Type DeclaringType
        {
            get { return _declaringType; }
        }

        public PropertyInfo PropertyInfo
        {
            get { return _dpOrMiOrPiOrFi as PropertyInfo; }
        }

        public string PropertyName
        {
            get { return _propName; }
        }

        public Type PropertyType
        {
            get { return _propType; }
        }

        /// <summary>
        /// The name of the declaring type, not of PropertyType. It throws NullReferenceException if
        /// declaringType was null.
        /// </summary>
        public string TypeFullName
        {
            get { return _declaringType.FullName; }
        }
    }

    public class XamlPropertyComplexEndNode : XamlNode
    {
        public XamlPropertyComplexEndNode(int lineNumber, int linePosition, int depth)
        : base(XamlNodeType.PropertyComplexEnd, lineNumber, linePosition, depth)
        {
        }
    }

    /// <summary>
    /// Inherits every member lookup from the complex-start base, and only its token differs.
    /// </summary>
    public class XamlPropertyArrayStartNode : XamlPropertyComplexStartNode
    {
        public XamlPropertyArrayStartNode(int lineNumber, int linePosition, int depth, object dpOrMiOrPi, Assembly assembly, Type declaringType, Type propType, string propName)
        : base(XamlNodeType.PropertyArrayStart, lineNumber, linePosition, depth, dpOrMiOrPi, assembly, declaringType, propType, propName)
        {
        }
    }

    public class XamlPropertyArrayEndNode : XamlNode
    {
        public XamlPropertyArrayEndNode(int lineNumber, int linePosition, int depth)
        : base(XamlNodeType.PropertyArrayEnd, lineNumber, linePosition, depth)
        {
        }
    }

    /// <summary>
    /// Like the array variant, it changes only the token to PropertyIDictionaryStart.
    /// </summary>
    public class XamlPropertyIDictionaryStartNode : XamlPropertyComplexStartNode
    {
        public XamlPropertyIDictionaryStartNode(int lineNumber, int linePosition, int depth, object dpOrMiOrPi, Assembly assembly, Type declaringType, Type propType, string propName)
        : base(XamlNodeType.PropertyIDictionaryStart, lineNumber, linePosition, depth, dpOrMiOrPi, assembly, declaringType, propType, propName)
        {
        }
    }

    public class XamlPropertyIDictionaryEndNode : XamlNode
    {
        public XamlPropertyIDictionaryEndNode(int lineNumber, int linePosition, int depth)
        : base(XamlNodeType.PropertyIDictionaryEnd, lineNumber, linePosition, depth)
        {
        }
    }

    /// <summary>
    /// Changes only the token, to PropertyIListStart.
    /// </summary>
    public class XamlPropertyIListStartNode : XamlPropertyComplexStartNode
    {
        public XamlPropertyIListStartNode(int lineNumber, int linePosition, int depth, object dpOrMiOrPi, Assembly assembly, Type declaringType, Type propType, string propName)
        : base(XamlNodeType.PropertyIListStart, lineNumber, linePosition, depth, dpOrMiOrPi, assembly, declaringType, propType, propName)
        {
        }
    }

    public class XamlPropertyIListEndNode : XamlNode
    {
        public XamlPropertyIListEndNode(int lineNumber, int linePosition, int depth)
        : base(XamlNodeType.PropertyIListEnd, lineNumber, linePosition, depth)
        {
        }
    }

    /// <summary>
    /// A property set from a single string value. It reuses the complex-start fields for the member
    /// lookup and adds the raw value and its namespace URI.
    /// </summary>
    public class XamlPropertyNode : XamlPropertyComplexStartNode
    {
        protected string            _value;
        protected string            _namespaceUri;

        /// <summary>
        /// Value and namespaceUri follow the inherited arguments, and neither is checked here.
        /// </summary>
        public XamlPropertyNode(int lineNumber, int linePosition, int depth, object dpOrMiOrPi, Assembly assembly, Type declaringType, Type propType, string propName, string value, string namespaceUri)
        : base(XamlNodeType.Property, lineNumber, linePosition, depth, dpOrMiOrPi, assembly, declaringType, propType, propName)
        {
            _value          = value;
            _namespaceUri   = namespaceUri;
        }

        public string NamespaceUri
        {
            get { return _namespaceUri; }
        }

        public string Value
        {
            get { return _value; }
        }
    }

    /// <summary>
    /// Text content stored as passed, with no trimming or decoding.
    /// </summary>
    public class XamlTextNode : XamlNode
    {
        protected string            _text;

        public XamlTextNode(int lineNumber, int linePosition, int depth, string text)
        : base(XamlNodeType.Text, lineNumber, linePosition, depth)
        {
            _text           = text;
        }

        public string Text
        {
            get { return _text; }
        }
    }

    /// <summary>
    /// Records a namespace prefix declaration, with the prefix and the URI it binds to.
    /// </summary>
    public class XamlXmlnsPropertyNode : XamlNode
    {
        protected string            _prefix;
        protected string            _namespaceUri;

        /// <summary>
        /// The prefix comes before the namespace URI here, unlike the unknown-attribute and
        /// unknown-tag constructors, where the namespace comes first.
        /// </summary>
        public XamlXmlnsPropertyNode(int lineNumber, int linePosition, int depth, string prefix, string namespaceUri)
        : base(XamlNodeType.XmlnsProperty, lineNumber, linePosition, depth)
        {
            _prefix         = prefix;
            _namespaceUri   = namespaceUri;
        }

        public string NamespaceUri
        {
            get { return _namespaceUri; }
        }

        public string Prefix
        {
            get { return _prefix; }
        }
    }

    /// <summary>
    /// Keeps the target and the body of a processing instruction as separate strings.
    /// </summary>
    public class XamlProcessingInstructionNode : XamlNode
    {
        protected string            _target;
        protected string            _content;

        public XamlProcessingInstructionNode(int lineNumber, int linePosition, int depth, string target, string content)
        : base (XamlNodeType.ProcessingInstruction, lineNumber, linePosition, depth)
        {
            _target         = target;
            _content        = content;
        }

        public string Target
        {
            get { return _target; }
        }

        public string Content
        {
            get { return _content; }
        }
    }

    /// <summary>
    /// Holds comment text as given, so code that processes nodes can keep or skip comments.
    /// </summary>
    public class XamlCommentNode : XamlNode
    {
        protected string            _comment;

        public XamlCommentNode(int lineNumber, int linePosition, int depth, string comment)
        : base(XamlNodeType.Comment, lineNumber, linePosition, depth)
        {
            _comment        = comment;
        }

        public string Comment
        {
            get { return _comment; }
        }
    }
}
