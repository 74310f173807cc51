/*
 * Builds an object graph from XML by reading it with XmlTextReader in LoadCore, wrapping each
 * reader node as a typed Xaml node and handing it to ProcessNode, which creates objects, sets
 * members, wires events and attaches children. All shared state lives in the ParserContext passed
 * to every call: its context stack pairs each open node with its object, Parent and ParentNode
 * expose the top entry, and Root holds the result. The LoadFile and LoadXml overloads build or
 * fill that context and pick a Mapper, then run LoadCore. Attribute and text values pass through
 * %key% string-table and {name} object substitution before TypeConversion turns them into the
 * member's type. Failures are logged through Logging rather than thrown, except for a null stream.
 */
using System;
using System.IO;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Xml;

using RalnoVia;
using RalnoVia.Performance;

namespace RalnoVia.Serialization
{
	/// <summary>
	/// A primitive Xaml parser.
	/// </summary>
	public class Parser
	{
		/// <summary>
		/// Optional hook that LoadXml asks first when the context has no Mapper. If it is unset or
		/// returns null, a static DefaultMapper property on the root or parent object's type is
		/// tried, then Mapper.DefaultMapper.
		/// </summary>
		public static GetDefaultMapperDelegate GetDefaultMapper;

		/// <summary>
		/// Passes a null context, which LoadFile replaces with a new ParserContext.
		/// </summary>
		public static object LoadFile(string path)
		{
			return LoadFile(path, default(ParserContext));
		}

		/// <summary>
		/// LoadXml returns context.Root, and ProcessNode never replaces a Root that is already set,
		/// so the object returned is the root given here.
		/// </summary>
		public static object LoadFile(string path, object root)
		{
			var Context = new ParserContext();
			Context.Root = root;;

			return LoadFile(path, Context);
		}

		/// <summary>
		/// The string table supplies the replacements for %key% tokens in attribute values and text
		/// (see DoStringSubstitution).
		/// </summary>
		public static object LoadFile(string path, object root, StringTable table)
		{
			var Context = new ParserContext();
			Context.Root = root;;
			Context.StringTable = table;

			return LoadFile(path, Context);
		}

		/// <summary>
		/// Opens the file for reading and gives the context its naming data, then hands the stream
		/// to LoadXml. BaseUri is filled in from the file's directory only when it equals the empty
		/// string, so a BaseUri the caller already set is kept. FileName is always overwritten with
		/// the file's name and appears in every log message.
		/// </summary>
		public static object LoadFile(string path, ParserContext context)
		{
			Stream Stream = new FileStream(path, FileMode.Open, FileAccess.Read);

			if (context == null)
			{
				context = new ParserContext();
			}

			if (context.BaseUri == String.Empty)
			{
				context.BaseUri = System.IO.Path.GetDirectoryName(path);
			}

			context.FileName = System.IO.Path.GetFileName(path);

			return LoadXml(Stream, context);
		}

		/// <summary>
		/// Passes a null context, which LoadXml replaces with a new ParserContext.
		/// </summary>
		public static object LoadXml(Stream stream)
		{
			return LoadXml(stream, default(ParserContext));
		}

		/// <summary>
		/// Same as the three-argument overload without a string table, so %key% tokens are left in
		/// the text as written.
		/// </summary>
		public static object LoadXml(Stream stream, object root)
		{
			var Context = new ParserContext();
			Context.Root = root;

			return LoadXml(stream, Context);
		}

		/// <summary>
		/// Builds a fresh context carrying the root and the string table, and leaves the Mapper
		/// choice to the four-argument overload.
		/// </summary>
		public static object LoadXml(Stream stream, object root, StringTable table)
		{
			var Context = new ParserContext();
			Context.Root = root;
			Context.StringTable = table;

			return LoadXml(stream, Context);
		}

		/// <summary>
		/// Central entry point: completes the context, picks a Mapper, runs LoadCore, and returns
		/// context.Root. If any exception escapes LoadCore, it is logged and null is returned
		/// instead of a partly built root.
		/// </summary>
		public static object LoadXml(Stream stream, ParserContext context)
		{
			// The performance scope is opened before the null checks, so the label has to cope
			// with a null context itself.
			using (new PerformanceMonitor("Parser: Loading " + (context != null ? context.FileName : String.Empty)))
			{
				if (stream == null)
				{
					throw new ArgumentNullException("stream");
				}

				if (context == null)
				{
					context = new ParserContext();
				}

				string StreamFileName = String.Empty;

				// Only a FileStream carries a name, so for other streams BaseUri and FileName stay
				// as the caller set them.
				if (stream is FileStream)
				{
					StreamFileName = ((FileStream)stream).Name;
				}

				if (context.BaseUri == String.Empty && StreamFileName != String.Empty)
				{
					context.BaseUri = Path.GetDirectoryName(StreamFileName);
				}

				if (context.FileName == String.Empty && StreamFileName != String.Empty)
				{
					context.FileName = Path.GetFileName(StreamFileName);
				}

				// Mapper selection order: the GetDefaultMapper hook, then a DefaultMapper property
				// on the type of Root (or of Parent when Root is null), then Mapper.DefaultMapper.
				// Each step runs only if the previous ones left Mapper null.
				if (context.Mapper == null)
				{
					if (GetDefaultMapper != null)
					{
						context.Mapper = GetDefaultMapper(context);
					}

					if (context.Mapper == null)
					{
						object RootObject = context.Root != null ? context.Root : context.Parent;

						if (RootObject != null)
						{
							// GetProperty with a return type matches only a property named
							// DefaultMapper whose type is exactly Mapper. It is read with a null
							// target, so it is read as a static member.
							var MapperProp = RootObject.GetType().GetProperty("DefaultMapper", typeof(Mapper));

							if (MapperProp != null)
							{
								context.Mapper = MapperProp.GetValue(null, null) as Mapper;
							}
						}
					}

					if (context.Mapper == null)
					{
						context.Mapper = Mapper.DefaultMapper;
					}
				}

				// This runs on every load, even when the mapper came from a hook or an earlier
				// load, so the assembly path registered under the empty name follows this
				// document's BaseUri.
				context.Mapper.SetAssemblyPath(String.Empty, context.BaseUri);

				XmlTextReader Reader = null;

				try
				{
					Reader = new XmlTextReader(stream);
					// With no resolver, the reader fetches no external DTDs or entities.
					Reader.XmlResolver = null;

					// LoadCore drives all the building work; its result is left in context.Root
					// rather than returned.
					LoadCore(Reader, context);

					Reader.Close();

					return context.Root;
				}
				catch(Exception Problem)
				{
					// Any exception from reading or building ends the load here, and the method
					// falls through to return null.
					Logging.WriteLog("[Serialization] Unable to load xml for object while processing \"" + context.FileName + "\": " + Problem.Message);

					Reader.Close();
				}
			}

			// Reached only after an exception was caught and logged above.
			return null;
		}

		/// <summary>
		/// Attaches a finished child element to its parent element, using the first container form
		/// the parent offers: IAddChild, then IList, then IDictionary. For a dictionary, a
		/// DictionaryEntry child supplies its own key and value. Any other child is keyed by the
		/// name registered through a Name definition attribute. An unnamed child, or a parent with
		/// none of these interfaces, is dropped without EndDeferLoad being called. A child that is
		/// the same object as its parent is never added to itself.
		/// </summary>
		protected static void AddChild(object parent, object child, ParserContext context)
		{
			try
			{
				if (!Object.ReferenceEquals(parent, child))
				{
					var AddChild = parent as IAddChild;

					if (AddChild != null)
					{
						AddChild.AddChild(child);
					}
					else
					{
						var ListObject = parent as IList;

						if (ListObject != null)
						{
							ListObject.Add(child);
						}
						else
						{
							var DictionaryObject = parent as IDictionary;

							if (DictionaryObject != null)
							{
								if (child is DictionaryEntry)
								{
									var DictionaryChild = (DictionaryEntry)child;
									DictionaryObject.Add(DictionaryChild.Key, DictionaryChild.Value);
								}
								else
								{
									var ChildName = context.GetObjectName(child);

									if (ChildName != null)
									{
										DictionaryObject.Add(ChildName, child);
									}
									else
									{
										// No name means no dictionary key, so the child is skipped
										// and its deferred load is not ended.
										return;
									}
								}
							}
							else
							{
								// The parent cannot hold children, so nothing is added and
								// EndDeferLoad is skipped.
								return;
							}
						}
					}

					// Ends the deferral started in CreateObject, only once the child has been
					// placed.
					var DeferLoaded = child as ILoaded;

					if (DeferLoaded != null)
					{
						DeferLoaded.EndDeferLoad();
					}
				}
			}
			catch (Exception Problem)
			{
				// Exceptions thrown by the containers are logged and the load goes on. For
				// example, IDictionary.Add throws on a duplicate key, so a second child named "A"
				// under the same dictionary is logged and left out.
				Logging.WriteLog("[Serialization] Unable to add child of type " + (child != null ? child.GetType().FullName : "null") + " to parent of type " + parent.GetType().FullName + " while processing " + context.FileName + ": " + Problem.Message);
			}
		}

		/// <summary>
		/// Resolves a {name} reference to an object registered through a Name definition attribute.
		/// Only the first brace pair is read, and text outside it is ignored when a match is found.
		/// For example, "x{Header}y" returns the object named Header if there is one. Otherwise, or
		/// when either brace is missing, the original string is returned unchanged.
		/// </summary>
		protected static object DoObjectSubstitution(string name, ParserContext context)
		{
			//Does our string have any contain tags?
			int Position = name.IndexOf('{');

			if (Position == -1)
			{
				return name;
			}

			//Next, check to make sure that there is an ending tag
			int EndPosition = name.IndexOf('}', Position + 1);

			if (EndPosition == -1)
			{
				return name;
			}

			//Check for a named object.
			object NamedObject = context.GetNamedObject(name.Substring(Position + 1, EndPosition - Position - 1));

			if (NamedObject != null)
			{
				return NamedObject;
			}

			return name;
		}

		/// <summary>
		/// Replaces %key% tokens with entries from the context's string table, and "%%" with a
		/// single '%'. Object substitution runs only when there is no table or no '%' in the value.
		/// Example with table user→"guest": for "Hi %user%, 50%% off", the first pair at 3..8
		/// appends "Hi " then "guest", and the next pair at 13..14 is adjacent, so it appends ",
		/// 50" then '%'. The tail " off" gives "Hi guest, 50% off".
		/// </summary>
		protected static object DoStringSubstitution(string value, ParserContext context)
		{
			var Table = context.StringTable;

			if (Table == null)
			{
				return DoObjectSubstitution(value, context);
			}

			if (value.IndexOf('%') == -1)
			{
				return DoObjectSubstitution(value, context);
			}

			var NewText = new StringBuilder();
			int previous = 0;

			// Each pass copies the plain text since previous, handles one %...% pair, and moves
			// previous past the closing '%'. It stops when no opening or no closing '%' remains.
			for (; ; )
			{
				int Position = value.IndexOf('%', previous);

				if (Position == -1)
				{
					break;
				}

				var EndPosition = value.IndexOf('%', Position + 1);

				if (EndPosition != -1)
				{
					NewText.Append(value, previous, (Position - previous));

					if (EndPosition == Position + 1)
					{
						NewText.Append('%');
					}
					else
					{
						// A key the table does not hold yields null, so the whole %key% token is
						// removed from the output.
						string Substitution = Table[value.Substring(Position + 1, (EndPosition - (Position + 1)))];

						if (Substitution != null)
						{
							NewText.Append(Substitution);
						}
					}
				}
				else
				{
					// A lone '%' with no partner is not a token. The loop stops and the tail copy
					// below keeps it as written.
					break;
				}

				previous = (EndPosition + 1);
			}

			// Copies whatever follows the last handled pair, which is the whole value only if no
			// pair closed.
			NewText.Append(value, previous, (value.Length - previous));

			return NewText.ToString();
		}

		/// <summary>
		/// Null passes through as null without a log entry. Otherwise TypeConversion.Convert gets
		/// BaseUri with the value, and a null result is logged but still returned, so the caller
		/// assigns null to the member.
		/// </summary>
		protected static object ConvertValue(object valueToConvert, Type typeToConvertTo, ParserContext context)
		{
			if (valueToConvert == null)
			{
				return null;
			}

			object ConvertedValue = TypeConversion.Convert(valueToConvert, typeToConvertTo, context.BaseUri);

			if (ConvertedValue == null)
			{
				Logging.WriteLog("[Serialization] Unable to convert value of type " + valueToConvert.GetType().FullName + " to property of type " + typeToConvertTo.FullName + " while processing " + context.FileName);
			}

			return ConvertedValue;
		}

		/// <summary>
		/// Only a property without a setter counts as read-only. Fields, attached setters and
		/// dependency-property nodes all report writable.
		/// </summary>
		protected static bool IsPropertyReadOnly(XamlPropertyComplexStartNode theNode)
		{
			var PropertyInfo = theNode.PropertyInfo;

			if (PropertyInfo != null)
			{
				if (!PropertyInfo.CanWrite)
				{
					return true;
				}
			}
			else
			{
				var FieldInfo = theNode.FieldInfo;

				if (FieldInfo != null)
				{
					//Fields are always writable.
					return false;
				}
			}

			return false;
		}

		/// <summary>
		/// Assigns a value through the first target the node carries: a CLR property, then a field,
		/// then, on a DependencyObject only, an attached static setter and then a
		/// DependencyProperty. The value is converted to the node's PropertyType first. On any
		/// other target nothing is assigned. EndDeferLoad runs on the value before any of this, so
		/// a value under a read-only property is still ended. Failures are logged with the member's
		/// name once it is known.
		/// </summary>
		protected static void SetProperty(XamlPropertyComplexStartNode theNode, object theObject, object theValue, ParserContext context)
		{
			var PropertyName = "unknown name";

			try
			{
				//Call EndDefer Load on value.
				var DeferLoad = theValue as ILoaded;

				if (DeferLoad != null)
				{
					DeferLoad.EndDeferLoad();
				}

				var PropertyInfo = theNode.PropertyInfo;

				if (PropertyInfo != null)
				{
					//Check for a read only property.
					PropertyName = PropertyInfo.Name;

					// A read-only property's current value was fetched at PropertyComplexStart and
					// filled in place, so there is nothing to assign back.
					if (!PropertyInfo.CanWrite)
					{
						return;
					}

					PropertyInfo.SetValue(theObject, ConvertValue(theValue, theNode.PropertyType, context), null);
					return;
				}

				var FieldInfo = theNode.FieldInfo;

				if (FieldInfo != null)
				{
					PropertyName = FieldInfo.Name;

					FieldInfo.SetValue(theObject, ConvertValue(theValue, theNode.PropertyType, context));
					return;
				}

				var dependencyObject = theObject as DependencyObject;

				if (dependencyObject != null)
				{
					var AttachedPropertySetter = theNode.AttachedPropertySetter;

					if (AttachedPropertySetter != null)
					{
						PropertyName = AttachedPropertySetter.Name;

						// Attached setters are static SetX(DependencyObject, value) methods, so
						// they are invoked with a null target and the element passed as their
						// first argument.
						AttachedPropertySetter.Invoke(null, new object[] { dependencyObject, ConvertValue(theValue, theNode.PropertyType, context) });
						return;
					}

					var DepProperty = theNode.DependencyProperty;

					if (DepProperty != null)
					{
						PropertyName = DepProperty.Name;

						dependencyObject.SetValue(DepProperty, ConvertValue(theValue, theNode.PropertyType, context));
						return;
					}
				}
			}
			catch (Exception Problem)
			{
				// Reflection wraps exceptions thrown by setters in TargetInvocationException, so
				// the inner message names the real cause.
				if (Problem.InnerException != null)
				{
					Logging.WriteLog("[Serialization] Unable to set property '" + PropertyName + "' of type " + theNode.PropertyType.FullName + " on type " + theObject.GetType().FullName + " while processing " + context.FileName + ": " + Problem.InnerException.Message);
				}
				else
				{
					Logging.WriteLog("[Serialization] Unable to set property '" + PropertyName + "' of type " + theNode.PropertyType.FullName + " on type " + theObject.GetType().FullName + " while processing " + context.FileName + ": " + Problem.Message);
				}
			}
		}

		/// <summary>
		/// Only types whose TypeCode is Object are instantiated. For primitives, strings, DateTime
		/// and enums it returns null, and the Text or LiteralContent case later supplies the value
		/// by conversion. An IObjectFactory parent gets the first chance to build the object;
		/// otherwise the public parameterless constructor is used. New objects start a deferred
		/// load and receive BaseUri. On failure the node's line and position are logged and null is
		/// returned.
		/// </summary>
		protected static object CreateObject(Type type, ParserContext context, XamlNode node)
		{
			object NewObject = null;

			try
			{
				if (System.Type.GetTypeCode(type) == TypeCode.Object)
				{
					//Get the IObjectFactory parent.
					var ObjectFactory = context.Parent as IObjectFactory;

					if (ObjectFactory != null)
					{
						NewObject = ObjectFactory.CreateObject(type);
					}

					if (NewObject == null)
					{
						NewObject = Activator.CreateInstance(type);
					}

					var DeferLoad = NewObject as ILoaded;

					if (DeferLoad != null)
					{
						DeferLoad.DeferLoad();
					}

					var UriContext = NewObject as IUriContext;

					if (UriContext != null)
					{
						UriContext.BaseUri = context.BaseUri;
					}
				}
			}
			catch (Exception Problem)
			{
				if (Problem.InnerException != null)
				{
					Logging.WriteLog("[Serialization] Unable to create an instance of " + type.FullName + " at (" + node.LineNumber.ToString() + ", " + node.LinePosition.ToString() + ") while processing " + context.FileName + ": " + Problem.InnerException.Message);
				}
				else
				{
					Logging.WriteLog("[Serialization] Unable to create an instance of " + type.FullName + " at (" + node.LineNumber.ToString() + ", " + node.LinePosition.ToString() + ") while processing " + context.FileName + ": " + Problem.Message);
				}
			}

			return NewObject;
		}

		//Primitive semantic parser.
		protected static void ProcessNode(XamlNode node, ParserContext context)
		{
			// Applies one Xaml node to the context. Start nodes push a scope pairing the node with
			// its object, and end nodes pop it and hand the finished object to whatever is now on
			// top. Parent and ParentNode always refer to the innermost open scope.
			switch (node.Token)
			{
				case XamlNodeType.ElementStart:
					var ElementStart = (XamlElementStartNode)node;

					// An empty stack means this is the document's top element.
					if (context.ContextStack.Count == 0)
					{
						object Value = null;

						//Are we handling a root node?
						if (context.Root != null)
						{
							// The root gets its BaseUri and deferred load before the type check,
							// even when a new object is then created for the element.
							if (context.Root is IUriContext)
							{
								((IUriContext)context.Root).BaseUri = context.BaseUri;
							}

							if (context.Root is ILoaded)
							{
								((ILoaded)context.Root).DeferLoad();
							}
							 
							Type RootType = context.Root.GetType();

							// The caller's root is used when its type equals the element type or
							// derives from it. Otherwise a new object is built but Root is left as
							// it was, so LoadXml still returns the caller's object.
							if (RootType.Equals(ElementStart.ElementType) || RootType.IsSubclassOf(ElementStart.ElementType))
							{
								Value = context.Root;
							}
							else
							{
								//create new instance
								Value = CreateObject(ElementStart.ElementType, context, node);
							}
						}
						else
						{
							//create new instance
							Value = CreateObject(ElementStart.ElementType, context, node);
							// With no root supplied, the object created for the top element
							// becomes the result.
							context.Root = Value;
						}

						context.PushScope(ElementStart, Value);
						return;
					}

					//Check for instantiated read only property object.
					if (context.ParentNode is XamlPropertyComplexStartNode)
					{
						// Handles an element nested in a read-only property. Its value was already
						// fetched by the getter and pushed as Parent, so when the property's type
						// is the element type or derives from it, the element reuses that object
						// and its attributes are set on it instead of on a new instance.
						var ParentProperty = (XamlPropertyComplexStartNode)context.ParentNode;

						if (IsPropertyReadOnly(ParentProperty))
						{
							//Set the BaseUri
							var UriContext = context.Parent as IUriContext;

							if (UriContext != null)
							{
								UriContext.BaseUri = context.BaseUri;
							}

							if (ParentProperty.PropertyType.Equals(ElementStart.ElementType) || ParentProperty.PropertyType.IsSubclassOf(ElementStart.ElementType))
							{
								context.PushScope(ElementStart, context.Parent);
								return;
							}
						}
					}

					//create new instance
					object NewObject = CreateObject(ElementStart.ElementType, context, node);

					context.PushScope(ElementStart, NewObject);
					break;
				case XamlNodeType.ElementEnd:
				case XamlNodeType.EndStartElement:
					// The finished object is taken before the pop, and the pop exposes the scope
					// that should receive it. ElementEnd and EndStartElement (an empty element)
					// are handled alike.
					object CompletedObject = context.Parent;

					context.PopScope();
					var ParentNode = context.ParentNode;
					object ParentObject = context.Parent;

					if (ParentNode != null)
					{
						switch (ParentNode.Token)
						{
							case XamlNodeType.PropertyComplexEnd:
							case XamlNodeType.PropertyArrayEnd:
							case XamlNodeType.PropertyIListEnd:
							case XamlNodeType.UnknownTagStart:
							// A closed property scope on top cannot receive children, so the
							// object is not attached anywhere.
							case XamlNodeType.PropertyIDictionaryEnd:
								//This is a parse error.
								break;
							case XamlNodeType.PropertyComplexStart:
							case XamlNodeType.PropertyArrayStart:
							case XamlNodeType.PropertyIListStart:
							case XamlNodeType.PropertyIDictionaryStart:
								// Under a property element, the finished object becomes that
								// scope's value, which the matching property end then assigns
								// through SetProperty.
								context.Parent = CompletedObject;
								break;
							case XamlNodeType.ElementStart:
								if (ParentObject != null)
								{
									// A direct child element is attached through AddChild unless
									// the parent's creation failed.
									AddChild(ParentObject, CompletedObject, context);
								}
								break;
						}
					}
					else
					{
						//All done
						var DeferLoad = CompletedObject as ILoaded;

						if (DeferLoad != null)
						{
							DeferLoad.EndDeferLoad();
						}
					}
					break;
				// An attribute value is substituted and set on the current object. It is dropped
				// when that object is null, as under an unknown tag or after a failed creation.
				case XamlNodeType.Property:
					//Set something on the current object
					var Property = (XamlPropertyNode)node;

					var DestObject = context.Parent;

					if (DestObject != null)
					{
						SetProperty(Property, DestObject, DoStringSubstitution(Property.Value, context), context);
					}
					break;
				// Opens a property element by fetching the member's current value, through a
				// readable property or a field, so an existing collection or read-only object can
				// be filled in place. Null is pushed when neither yields a value.
				case XamlNodeType.PropertyComplexStart:
				case XamlNodeType.PropertyArrayStart:
				case XamlNodeType.PropertyIListStart:
				case XamlNodeType.PropertyIDictionaryStart:
					var ComplexPropertyStart = (XamlPropertyComplexStartNode)node;
					var ComplexParent = context.Parent;

					//Get Value
					object TmpComplexPropertyValue = null;
					var PropInfo = ComplexPropertyStart.PropertyInfo;

					if (PropInfo != null && PropInfo.CanRead)
					{
						TmpComplexPropertyValue = PropInfo.GetValue(ComplexParent, null);
					}
					else
					{
						var ComplexFieldInfo = ComplexPropertyStart.FieldInfo;

						if (ComplexFieldInfo != null)
						{
							TmpComplexPropertyValue = ComplexFieldInfo.GetValue(ComplexParent);
						}
					}

					context.PushScope(ComplexPropertyStart, TmpComplexPropertyValue);
					break;
				case XamlNodeType.PropertyComplexEnd:
				case XamlNodeType.PropertyArrayEnd:
				case XamlNodeType.PropertyIListEnd:
				case XamlNodeType.PropertyIDictionaryEnd:
					// LoadCore sends a property end only while the matching start is on top, so
					// the cast holds. The node and its value are read before the pop.
					var PropertyStart = (XamlPropertyComplexStartNode)context.ParentNode;

					var CompletedPropertyObject = context.Parent;

					context.PopScope();
					var ContextParent = context.ParentNode;
					object TmpObject = context.Parent;

					if (TmpObject != null)
					{
						// The value is assigned to the object owning the property, which is
						// exposed by the pop.
						SetProperty(PropertyStart, TmpObject, CompletedPropertyObject, context);
					}
					break;
				// Unknown tags are logged and given a null scope. Property nodes inside them then
				// skip their target, and elements inside are built but attached nowhere.
				case XamlNodeType.UnknownTagStart:
					var TagStart = (XamlUnknownTagStartNode)node;

					Logging.WriteLog("[Serialization] Encountered unknown element name while processing " + context.FileName + ": " + TagStart.Name);

					context.PushScope(node, null);
					break;
				case XamlNodeType.UnknownTagEnd:
					context.PopScope();
					break;
				// CDATA content is used verbatim, without string or object substitution.
				case XamlNodeType.LiteralContent:
					var LiteralContent = (XamlLiteralContentNode)node;

					// Under an element of a non-Object TypeCode type, such as Int32, CreateObject
					// returned null, so the content is converted and becomes that scope's value.
					// Otherwise it goes to an IAddChild parent as text.
					if (context.ParentNode.Token == XamlNodeType.ElementStart)
					{
						var ParentElement = (XamlElementStartNode)context.ParentNode;
						//Maybe there's a value converter we can use.
						if (System.Type.GetTypeCode(ParentElement.ElementType) != TypeCode.Object)
						{
							context.Parent = ConvertValue(LiteralContent.Content, ParentElement.ElementType, context);
							break;
						}
					}

					var LiteralAddChild = context.Parent as IAddChild;

					if (LiteralAddChild != null)
					{
						LiteralAddChild.AddText(LiteralContent.Content);
					}
					break;
				// Text is handled like CDATA, except that it is substituted first. A {name} that
				// resolves to an object is passed to an IAddChild parent through AddChild instead
				// of AddText.
				case XamlNodeType.Text:
					var Text = (XamlTextNode)node;

					if (context.ParentNode.Token == XamlNodeType.ElementStart)
					{
						var ParentElement = (XamlElementStartNode)context.ParentNode;
						//Maybe there's a value converter we can use.
						if (System.Type.GetTypeCode(ParentElement.ElementType) != TypeCode.Object)
						{
							context.Parent = ConvertValue(DoStringSubstitution(Text.Text, context), ParentElement.ElementType, context);
							break;
						}
					}

					var TextAddChild = context.Parent as IAddChild;

					if (TextAddChild != null)
					{
						object TmpValue = DoStringSubstitution(Text.Text, context);

						if (TmpValue is string)
						{
							TextAddChild.AddText((string)TmpValue);
						}
						else
						{
							TextAddChild.AddChild(TmpValue);
						}
					}
					break;
				// Binds the named handler to the current object's event. The first object with an
				// instance method of that name, public or not, supplies it: the top stack entry's
				// Parent, then Root, then the event source itself, then each stack entry in
				// enumeration order. GetMethod throws when the name is overloaded, and
				// CreateDelegate throws on a signature mismatch; either is logged and ends the
				// search.
				case XamlNodeType.ClrEvent:
					var Event = (XamlClrEventNode)node;

					var ParentObject2 = context.Parent;
					var ParentEntry = context.PeekScope();
					var ParentParent = ParentEntry.Parent;

					var EventInfo = Event.EventInfo;

					try
					{
						if (ParentParent != null)
						{
							var Method1 = ParentParent.GetType().GetMethod(
								Event.Value, BindingFlags.NonPublic | BindingFlags.Public |
								BindingFlags.Instance);

							if (Method1 != null)
							{
								EventInfo.AddEventHandler(ParentObject2,
									Delegate.CreateDelegate(EventInfo.EventHandlerType, ParentParent, Event.Value));
								break;
							}
						}

						if (context.Root != null)
						{
							var Method2 = context.Root.GetType().GetMethod(
								Event.Value, BindingFlags.NonPublic | BindingFlags.Public |
								BindingFlags.Instance);

							if (Method2 != null)
							{
								EventInfo.AddEventHandler(ParentObject2,
									Delegate.CreateDelegate(EventInfo.EventHandlerType, context.Root, Event.Value));
								break;
							}
						}

						if (ParentObject2 != null)
						{
							var Method3 = ParentObject2.GetType().GetMethod(
								Event.Value, BindingFlags.NonPublic | BindingFlags.Public |
								BindingFlags.Instance);

							if (Method3 != null)
							{
								EventInfo.AddEventHandler(ParentObject2,
									Delegate.CreateDelegate(EventInfo.EventHandlerType, ParentObject2, Event.Value));
								break;
							}
						}

						bool EventHandlerProcessed = false;
						foreach (ParserContext.ContextStackEntry Entry in context.ContextStack)
						{
							if (Entry.Parent != null)
							{
								var NextMethod = Entry.Parent.GetType().GetMethod(
									Event.Value, BindingFlags.NonPublic | BindingFlags.Public |
									BindingFlags.Instance);

								if (NextMethod != null)
								{
									EventInfo.AddEventHandler(ParentObject2,
										Delegate.CreateDelegate(EventInfo.EventHandlerType, Entry.Parent, Event.Value));
									EventHandlerProcessed = true;
									break;
								}
							}
						}

						if (!EventHandlerProcessed)
						{
							Logging.WriteLog("[Serialization] Unable to set event handler of type " + EventInfo.EventHandlerType.FullName + " while processing " + context.FileName);
						}
					}
					catch (Exception Problem)
					{
						Logging.WriteLog("[Serialization] Unable to set event handler of type " + EventInfo.EventHandlerType.FullName + " while processing " + context.FileName + ": " + Problem.Message);
					}
					break;

				// Only the Name definition attribute has an effect: it registers the current
				// object for {name} substitution and as its dictionary key in AddChild.
				case XamlNodeType.DefAttribute:
					var DefNode = (XamlDefAttributeNode)node;

					switch (DefNode.Name)
					{
						case "Name":
							context.AddNamedObject(DefNode.Value, context.Parent);
							break;
					}
					break;

				// Mappings take effect as they are read, so a Mapping instruction must come before
				// the elements that use its XML namespace.
				case XamlNodeType.PIMapping:
					var MappingNode = (XamlPIMappingNode)node;

					context.Mapper.AddMapping(MappingNode.XmlNamespace, MappingNode.ClrNamespace, MappingNode.AssemblyName);
					break;

				case XamlNodeType.UnknownAttribute:
					var UnknownAttributeNode = (XamlUnknownAttributeNode)node;

					Logging.WriteLog("[Serialization] Encountered unknown attribute while processing " + context.FileName + ": " + UnknownAttributeNode.Name + "=\"" + UnknownAttributeNode.Value + "\"");
					break;
			}
		}

		/// <summary>
		/// Handles an Owner.Property attribute by splitting at the first '.'. For example,
		/// "Owner.Size" gives owner "Owner" and property "Size", with the owner resolved through
		/// the mapper in the attribute's namespace. An unresolved owner becomes an unknown
		/// attribute. If the owner has a dependency property of that name, the node carries the
		/// static SetSize(DependencyObject, T) method when one exists, and the DependencyProperty
		/// otherwise.
		/// </summary>
		protected static void ProcessDependencyPropertyAttribute(XmlTextReader reader, ParserContext context)
		{
			//Is this a general attribute (someone's custom ownertype.attribute), or a dependency property?
			int Location = reader.LocalName.IndexOf('.');
			string OwnerName = reader.LocalName.Substring(0, Location);
			string PropertyName = reader.LocalName.Substring(Location + 1);

			//Dependency properties should have a namespace!
			//So we want to resolve the namespace against the mapper, and the reflect against that type
			//looking for a SetWhatever, and try that.
			Type OwnerType = context.Mapper.GetType(reader.NamespaceURI, OwnerName);

			if (OwnerType == null)
			{
				ProcessNode(new XamlUnknownAttributeNode(reader.LineNumber, reader.LinePosition, reader.Depth, reader.NamespaceURI, reader.LocalName, reader.Value), context);
				return;
			}

			DependencyProperty TheProperty = DependencyProperty.FromName(PropertyName, OwnerType);

			if (TheProperty != null)
			{
				Type[] ParameterTypes = new Type[] { typeof(DependencyObject), TheProperty.PropertyType };

				var LocalMethod = TheProperty.OwnerType.GetMethod("Set" + TheProperty.Name,
					BindingFlags.Public | BindingFlags.Static, null, ParameterTypes, null);

				if (LocalMethod != null)
				{
					ProcessNode(new XamlPropertyNode(reader.LineNumber, reader.LinePosition, reader.Depth, LocalMethod,
						TheProperty.OwnerType.Assembly, TheProperty.OwnerType, TheProperty.PropertyType,
						PropertyName, reader.Value, reader.NamespaceURI), context);
				}
				else
				{
					ProcessNode(new XamlPropertyNode(reader.LineNumber, reader.LinePosition, reader.Depth, TheProperty,
						OwnerType.Assembly, OwnerType, TheProperty.PropertyType, 
						PropertyName, reader.Value, reader.NamespaceURI), context);
				}
			}
		}


		/// <summary>
		/// Classifies each attribute of the element just pushed: default and prefixed xmlns
		/// declarations, attributes in the Definition namespace, dotted Owner.Property names, then
		/// plain names matched against the current element type's public fields, properties and
		/// events. An EndAttributes node follows only when there was at least one attribute.
		/// ProcessNode takes no action on the xmlns or EndAttributes nodes.
		/// </summary>
		protected static void ProcessAttributes(XmlTextReader reader, ParserContext context)
		{
			//Gather the attributes.
			if (reader.MoveToFirstAttribute())
			{
				do {
					if (reader.LocalName == "xmlns")
					{
						ProcessNode(new XamlXmlnsPropertyNode(reader.LineNumber, reader.LinePosition, reader.Depth, String.Empty, reader.Value), context);
					}
					else if (reader.Prefix == "xmlns")
					{
						ProcessNode(new XamlXmlnsPropertyNode(reader.LineNumber, reader.LinePosition, reader.Depth, reader.LocalName, reader.Value), context);
					}
					else if (reader.NamespaceURI == "Definition")
					{
						ProcessNode(new XamlDefAttributeNode(reader.LineNumber, reader.LinePosition, reader.Depth, reader.LocalName, reader.Value), context);
					}
					else
					{
						//Check for a dependency property (local name contains a period).
						int Location = reader.LocalName.IndexOf('.');
						bool DependencyResult = (Location != -1);

						if (DependencyResult)
						{
							ProcessDependencyPropertyAttribute(reader, context);
						}
						else
						{
							// Plain attributes are resolved only when an element is on top. Under
							// an unknown tag or a property element they fall through to the
							// unknown-attribute path.
							if (context.ParentNode.Token == XamlNodeType.ElementStart)
							{
								var Type = ((XamlElementStartNode)context.ParentNode).ElementType;

								string Name = reader.LocalName;

								MemberInfo Member = GetMemberInfo(Type, Name, MemberTypes.Field | MemberTypes.Property | MemberTypes.Event);

								if (Member != null)
								{
									if (Member.MemberType == MemberTypes.Event)
									{
										// An event attribute's value is the handler method name,
										// which the ClrEvent case looks up.
										ProcessNode(new XamlClrEventNode(reader.LineNumber, reader.LinePosition, reader.Depth, Name, (EventInfo)Member, reader.Value), context);
									}
									else
									{
										Type PropertyType = (Member.MemberType == MemberTypes.Property) ?
											((PropertyInfo)Member).PropertyType : ((FieldInfo)Member).FieldType;

										ProcessNode(new XamlPropertyNode(reader.LineNumber, reader.LinePosition, reader.Depth, Member,
											Type.Assembly, Type, PropertyType, Name, reader.Value, reader.NamespaceURI), context);
									}

									// In a do-while, continue jumps to the MoveToNextAttribute
									// test, so a matched member skips the unknown-attribute
									// fallback below.
									continue;
								}
							}

							//Treat it as an unknown attribute.
							ProcessNode(new XamlUnknownAttributeNode(reader.LineNumber, reader.LinePosition, reader.Depth, reader.NamespaceURI, 
								reader.LocalName, reader.Value), context);
						}
					}
				} while (reader.MoveToNextAttribute());

				//Add a EndAttributesNode into the mix.
				ProcessNode(new XamlEndAttributesNode(reader.LineNumber, reader.LinePosition, reader.Depth, false), context);
			}
		}

		/// <summary>
		/// Looks up public instance members by exact name. It returns the first match or null when
		/// there is none.
		/// </summary>
		protected static MemberInfo GetMemberInfo(Type type, string propName, MemberTypes types)
		{
			var Members = type.GetMember(propName, types, BindingFlags.Instance | BindingFlags.Public);

			if (Members == null || Members.Length == 0)
			{
				return null;
			}

			return Members[0];
		}

		/// <summary>
		/// Reads every XML node and turns it into Xaml nodes for ProcessNode. Elements whose names
		/// resolve to a type become element starts. Dotted names that do not resolve become
		/// property elements, either members of the enclosing element's type or attached
		/// properties. An end tag closes whatever scope is on top, using the end node that matches
		/// its kind.
		/// </summary>
		protected static void LoadCore(XmlTextReader reader, ParserContext context)
		{
			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Text:
					case XmlNodeType.SignificantWhitespace:
						ProcessNode(new XamlTextNode(reader.LineNumber, reader.LinePosition, reader.Depth, reader.Value), context);
						break;
					case XmlNodeType.CDATA:
						ProcessNode(new XamlLiteralContentNode(reader.LineNumber, reader.LinePosition, reader.Depth, reader.Value), context);
						break;
					case XmlNodeType.Comment:
						ProcessNode(new XamlCommentNode(reader.LineNumber, reader.LinePosition, reader.Depth, reader.Value), context);
						break;
					case XmlNodeType.Document:
						ProcessNode(new XamlDocumentStartNode(reader.LineNumber, reader.LinePosition, reader.Depth), context);
						break;
					case XmlNodeType.Element:
						// Read before ProcessAttributes moves the reader onto attributes, because
						// IsEmptyElement reports false while the reader is positioned on an
						// attribute.
						bool EmptyElement = reader.IsEmptyElement;

						if (reader.NamespaceURI == "Definition")
						{
							ProcessNode(new XamlDefTagNode(reader.LineNumber, reader.LinePosition, reader.Depth, EmptyElement, reader, reader.LocalName), context);
						}
						else
						{
							//Check for complex property
							int Pos = reader.LocalName.IndexOf('.');
							// The full local name is tried as a type first, so a dotted name is
							// treated as a property element only when no type resolves.
							var ElementType = context.Mapper.GetType(reader.NamespaceURI, reader.LocalName);

							if (Pos != -1 && ElementType == null)
							{
								// A property element must sit directly inside an element scope;
								// anywhere else it is an unknown tag.
								if (context.ParentNode == null || context.ParentNode.Token != XamlNodeType.ElementStart)
								{
									ProcessNode(new XamlUnknownTagStartNode(reader.LineNumber, reader.LinePosition, reader.Depth, reader.NamespaceURI, reader.LocalName), context);
								}
								else
								{
									// The member is looked up on the enclosing element's type, not
									// on the text before the dot. For example, "Panel.Items"
									// inside any element looks for that element type's Items.
									string Name = reader.LocalName.Substring(Pos + 1);
									Type Type = ((XamlElementStartNode)context.ParentNode).ElementType;

									var Member = GetMemberInfo(Type, Name, MemberTypes.Property | MemberTypes.Field);

									if (Member != null)
									{
										Type PropertyType = (Member.MemberType == MemberTypes.Property)
											? ((PropertyInfo)Member).PropertyType : ((FieldInfo)Member).FieldType;

										// The array test comes first because arrays also implement
										// IList and would otherwise open as an IList property.
										if (PropertyType.IsArray)
										{
											ProcessNode(new XamlPropertyArrayStartNode(reader.LineNumber, reader.LinePosition, reader.Depth, Member,
												Type.Assembly, Type, PropertyType, Name), context);
										}
										else if (typeof(IAddChild).IsAssignableFrom(PropertyType) || typeof(IList).IsAssignableFrom(PropertyType))
										{
											ProcessNode(new XamlPropertyIListStartNode(reader.LineNumber, reader.LinePosition, reader.Depth, Member,
												Type.Assembly, Type, PropertyType, Name), context);
										}
										else if (typeof(IDictionary).IsAssignableFrom(PropertyType))
										{
											ProcessNode(new XamlPropertyIDictionaryStartNode(reader.LineNumber, reader.LinePosition, reader.Depth, Member,
												Type.Assembly, Type, PropertyType, Name), context);
										}
										else
										{
											ProcessNode(new XamlPropertyComplexStartNode(reader.LineNumber, reader.LinePosition, reader.Depth, Member,
												Type.Assembly, Type, PropertyType, Name), context);
										}
									}
									else
									{
										//Process dependency properties
										string TypeName = reader.LocalName.Substring(0, Pos);
										Type MappedType = context.Mapper.GetType(reader.NamespaceURI, TypeName);

										if (MappedType != null)
										{
											var Property = DependencyProperty.FromName(Name, MappedType);

											if (Property != null)
											{
												Type[] ParameterTypes = new Type[] { typeof(DependencyObject), Property.PropertyType };

												var LocalMethod = Property.OwnerType.GetMethod("Set" + Property.Name,
													BindingFlags.Public | BindingFlags.Static, null, ParameterTypes, null);

												if (LocalMethod != null)
												{
													ProcessNode(new XamlPropertyComplexStartNode(reader.LineNumber, reader.LinePosition, reader.Depth, LocalMethod,
														Property.OwnerType.Assembly, Property.OwnerType, Property.PropertyType, Name), context);
												}
												else
												{
													ProcessNode(new XamlPropertyComplexStartNode(reader.LineNumber, reader.LinePosition, reader.Depth, Property,
														Property.OwnerType.Assembly, Property.OwnerType, Property.PropertyType, Name), context);
												}
											}
											else
											{
												ProcessNode(new XamlUnknownTagStartNode(reader.LineNumber, reader.LinePosition, reader.Depth, reader.NamespaceURI, reader.LocalName), context);
											}
										}
										else
										{
											ProcessNode(new XamlUnknownTagStartNode(reader.LineNumber, reader.LinePosition, reader.Depth, reader.NamespaceURI, reader.LocalName), context);
										}
									}
								}
							}
							else if (ElementType != null)
							{
								ProcessNode(new XamlElementStartNode(reader.LineNumber, reader.LinePosition, reader.Depth, ElementType.Assembly.FullName, ElementType.FullName, ElementType, null), context);
							}
							else
							{
								ProcessNode(new XamlUnknownTagStartNode(reader.LineNumber, reader.LinePosition, reader.Depth, reader.NamespaceURI, reader.LocalName), context);
							}

							//Process Attributes.
							ProcessAttributes(reader, context);

							// An empty element has no end tag, so the scope just opened is closed
							// here. An element gets EndStartElement, which ProcessNode treats like
							// ElementEnd.
							if (EmptyElement)
							{
								switch (context.ParentNode.Token)
								{
									case XamlNodeType.PropertyComplexEnd:
									case XamlNodeType.PropertyArrayEnd:
									case XamlNodeType.PropertyIListEnd:
									case XamlNodeType.PropertyIDictionaryEnd:
										//Do nothing.
										break;
									case XamlNodeType.ElementStart:
										//End the element.
										ProcessNode(new XamlEndStartElementNode(reader.LineNumber, reader.LinePosition, reader.Depth), context);
										break;
									case XamlNodeType.PropertyComplexStart:
										ProcessNode(new XamlPropertyComplexEndNode(reader.LineNumber, reader.LinePosition, reader.Depth), context);
										break;
									case XamlNodeType.PropertyArrayStart:
										ProcessNode(new XamlPropertyArrayEndNode(reader.LineNumber, reader.LinePosition, reader.Depth), context);
										break;
									case XamlNodeType.PropertyIListStart:
										ProcessNode(new XamlPropertyIListEndNode(reader.LineNumber, reader.LinePosition, reader.Depth), context);
										break;
									case XamlNodeType.PropertyIDictionaryStart:
										ProcessNode(new XamlPropertyIDictionaryEndNode(reader.LineNumber, reader.LinePosition, reader.Depth), context);
										break;
									case XamlNodeType.UnknownTagStart:
										ProcessNode(new XamlUnknownTagEndNode(reader.LineNumber, reader.LinePosition, reader.Depth), context);
										break;
								}
							}
						}
						break;
					case XmlNodeType.EndElement:
						//Close whatever was open last.
						var TmpParent = context.ParentNode;

						// The end tag closes the innermost open scope, with the end node matching
						// its kind.
						switch (TmpParent.Token)
						{
							case XamlNodeType.PropertyComplexEnd:
							case XamlNodeType.PropertyArrayEnd:
							case XamlNodeType.PropertyIListEnd:
								break;
							case XamlNodeType.PropertyIListStart:
								ProcessNode(new XamlPropertyIListEndNode(reader.LineNumber, reader.LinePosition, reader.Depth), context);
								break;
							case XamlNodeType.PropertyIDictionaryStart:
								ProcessNode(new XamlPropertyIDictionaryEndNode(reader.LineNumber, reader.LinePosition, reader.Depth), context);
								break;
							case XamlNodeType.PropertyArrayStart:
								ProcessNode(new XamlPropertyArrayEndNode(reader.LineNumber, reader.LinePosition, reader.Depth), context);
								break;
							case XamlNodeType.PropertyComplexStart:
								ProcessNode(new XamlPropertyComplexEndNode(reader.LineNumber, reader.LinePosition, reader.Depth), context);
								break;
							case XamlNodeType.ElementStart:
								ProcessNode(new XamlElementEndNode(reader.LineNumber, reader.LinePosition, reader.Depth), context);
								break;
							case XamlNodeType.UnknownTagStart:
								ProcessNode(new XamlUnknownTagEndNode(reader.LineNumber, reader.LinePosition, reader.Depth), context);
								break;
						}
						break;
					// A Mapping instruction's three values are pulled out of its text, and any
					// missing one becomes the empty string. Other processing instructions pass
					// through as generic nodes.
					case XmlNodeType.ProcessingInstruction:
						//Handle mapping instructions
						if (reader.LocalName == "Mapping")
						{
							ProcessNode(new XamlPIMappingNode(reader.LineNumber, reader.LinePosition, reader.Depth, ParseStringForAttribute("XmlNamespace", reader.Value),
								ParseStringForAttribute("ClrNamespace", reader.Value), ParseStringForAttribute("Assembly", reader.Value)), context);
						}
						else
						{
							ProcessNode(new XamlProcessingInstructionNode(reader.LineNumber, reader.LinePosition, reader.Depth, reader.LocalName, reader.Value), context);
						}
						break;
					// XML declarations and insignificant whitespace produce no nodes. Node types
					// not listed here are skipped too.
					case XmlNodeType.XmlDeclaration:
					case XmlNodeType.Whitespace:
						break;
				}
			}

			//Tell the parser stack we're done.
			ProcessNode(new XamlDocumentEndNode(reader.LineNumber, reader.LinePosition, reader.Depth), context);
		}

		/// <summary>
		/// Returns the first quoted value after the first occurrence of attributeName. For
		/// `XmlNamespace="urn:x" ClrNamespace="A.B"`, searching for ClrNamespace finds it at index
		/// 21, with no single quote after it, so the double quote at 34 and its partner at 38 give
		/// "A.B". An absent name or unclosed quote yields the empty string.
		/// </summary>
		protected static string ParseStringForAttribute(string attributeName, string stringToParse)
		{
			int Position = stringToParse.IndexOf(attributeName);

			if (Position != -1)
			{
				// A single quote is preferred; a double quote is searched for only when no single
				// quote follows the name.
				int QuoteIndex = stringToParse.IndexOf('\'', Position);
				char QuoteChar = '\'';

				if (QuoteIndex == -1)
				{
					QuoteIndex = stringToParse.IndexOf('"', Position);
					QuoteChar = '"';
				}

				if (QuoteIndex != -1)
				{
					int QuoteEnd = stringToParse.IndexOf(QuoteChar, QuoteIndex + 1);

					if (QuoteEnd != -1)
					{
						return stringToParse.Substring(QuoteIndex + 1, QuoteEnd - (QuoteIndex + 1));
					}
				}
			}

			return String.Empty;
		}
	}
}
