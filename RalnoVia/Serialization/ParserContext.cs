/*
 * Carries parsing state: the current base URI, parent object and parent node, along with a type
 * mapper, a string table, the root object and a table of named objects. PushScope saves the
 * current base URI, parent and parent node on a stack and installs new ones, and PopScope restores
 * the saved three. Pushes and pops must pair up, because popping an empty stack throws
 * InvalidOperationException.
 */
using System.Collections;

namespace RalnoVia.Serialization
{
	public class ParserContext : IUriContext
	{
		StringTable _stringTable;
		string _baseUri;
		
		Mapper      _mapper;
		
		object	  _parent;
		object    _root;

		public struct ContextStackEntry
		{
			public string BaseUri;
			public object Parent;	
			public XamlNode ParentNode;
		}
		Stack _contextStack;

		XamlNode _parentNode;

		Hashtable _namedObjects;

		internal string FileName = string.Empty;

		
		public ParserContext()
		{
			_baseUri = string.Empty;
			_contextStack = new Stack();
		}

        
		public StringTable StringTable
		{
			get{ return _stringTable; }
			set{ _stringTable = value; }
		}

		public string BaseUri
		{
			get { return _baseUri; }
			set 
			{ 
				// Null is stored as an empty string, so BaseUri never returns null.
				if ( value == null )
					_baseUri = string.Empty;
				else
					_baseUri = value;
			}
		}
		
		public Mapper Mapper
		{
			get { return _mapper; }
			set { _mapper = value; }
		}
		
		public object Parent
		{
			get { return _parent; }
			set { _parent = value; }
		}

		public object Root
		{
			get { return _root; }
			set { _root = value; }
		}

		public XamlNode ParentNode
		{
			get { return _parentNode; }
			set { _parentNode = value; }
		}

		public Stack ContextStack
		{
			get { return _contextStack; }
		}

		public void PopScope()
		{
			ContextStackEntry cse = (ContextStackEntry)_contextStack.Pop();
			
			this.BaseUri	= cse.BaseUri;
			this.Parent		= cse.Parent;
			this.ParentNode = cse.ParentNode;
		}

		public void PushScope()
		{
			PushScope(null, null);
		}

		/// <summary>
		/// Keeps the current parent object while switching to the given node.
		/// </summary>
		public void PushScope(XamlNode node)
		{
			PushScope(node, _parent);
		}

		public void PushScope(XamlNode node, object parent)
		{
			ContextStackEntry cse;

			cse.BaseUri = _baseUri;
			cse.Parent = _parent;
			cse.ParentNode = _parentNode;
			_contextStack.Push(cse);

			_parent = parent;
			_parentNode = node;
		}

		/// <summary>
		/// Null names are ignored, and a repeated name replaces the object stored earlier.
		/// </summary>
		public void AddNamedObject(string name, object o)
		{
			if ( name == null )
				return;

			if ( _namedObjects == null )
				_namedObjects = new Hashtable();

			_namedObjects[name] = o;
		}

		public object GetNamedObject(string name)
		{
			if ( name == null )
				return null;

			if ( _namedObjects == null )
				return null;

			return _namedObjects[name];
		}

		/// <summary>
		/// Scans every entry comparing by reference, returning a name bound to that exact instance,
		/// or null if there is none.
		/// </summary>
		public string GetObjectName(object o)
		{
			if ( _namedObjects == null )
				return null;

			foreach(DictionaryEntry de in _namedObjects)
			{
				if ( object.ReferenceEquals(de.Value, o) )
					return (string) de.Key;
			}
			return null;
		}

		public ContextStackEntry PeekScope()
		{
			return (ContextStackEntry) _contextStack.Peek();
		}
	}
}
