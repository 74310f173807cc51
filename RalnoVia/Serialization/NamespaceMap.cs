/*
 * Data holder that ties an XML namespace URI to a CLR namespace within a named assembly; Mapper
 * matches on NamespaceUri and uses the other two properties to load and qualify types.
 */
using System.Reflection;
using RalnoVia.Performance;

namespace RalnoVia.Serialization
{
	/// <summary>
	/// Summary description for NamespaceMap.
	/// </summary>
	public class NamespaceMap
	{
		public NamespaceMap()
		{
		}

		/// <summary>
		/// The arguments come in the order URI, assembly, CLR namespace, which differs from the
		/// order AddMapping takes.
		/// </summary>
		public NamespaceMap(string namespaceUri, string assemblyName, string assemblyNamespace)
		{
			_namespaceUri = namespaceUri;
			_assemblyName = assemblyName;
			_assemblyNamespace = assemblyNamespace;
		}

		string _namespaceUri;
		string _assemblyName;
		string _assemblyNamespace;

		public string NamespaceUri
		{
			get{ return _namespaceUri; }
			set{ _namespaceUri = value; }
		}
		public string AssemblyName
		{
			get{ return _assemblyName; }
			set{ _assemblyName = value; }
		}
		public string AssemblyNamespace
		{
			get{ return _assemblyNamespace; }
			set{ _assemblyNamespace = value; }
		}
	}
}
