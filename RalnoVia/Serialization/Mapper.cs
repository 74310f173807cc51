/*
 * Resolves XML element names to CLR types using NamespaceMap entries, each of which ties an XML
 * namespace URI to a CLR namespace inside a named assembly. Assembly names and loaded assemblies
 * are kept in parallel arrays, so _assemblies[i] caches the assembly for _assemblyNames[i]. Each
 * slot is filled lazily, first by partial name and then from a directory registered with
 * SetAssemblyPath. Every successful lookup is cached in _types under its URI and name pair.
 * GetType handles plain names and one-level nested names written Parent.Child, falling back to the
 * default namespace URI. AddMapping and Combine extend the maps later, and the newest mappings are
 * searched first.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;

namespace RalnoVia.Serialization
{
	/// <summary>
	/// Summary description for Mapper.
	/// </summary>
	public class Mapper
	{
		public static readonly string DefaultNamespace = "http://www.ralnovia.com/2004/05/xaml";

		string[] _assemblyNames;
		NamespaceMap[] _namespaceMaps;
		Assembly[] _assemblies;
		Hashtable _types;
		
		public Mapper(string[] assemblyNames)
		{
			_assemblyNames = assemblyNames;
			if ( _assemblyNames != null )
				_assemblies = new Assembly[_assemblyNames.Length];
			_types = new Hashtable();
		}

		public Mapper(string[] assemblyNames, NamespaceMap[] namespaceMaps)
		{
			_assemblyNames = assemblyNames;
			_namespaceMaps = namespaceMaps;
			if ( _assemblyNames != null )
				_assemblies = new Assembly[_assemblyNames.Length];
			_types = new Hashtable();
		}

		/// <summary>
		/// A new mapper is built on each access, so mappings added to one result do not affect
		/// later ones; one CLR namespace can sit under several assemblies, as System does here.
		/// </summary>
		public static Mapper DefaultMapper
		{
			get 
			{ 
				string[] assemblies = new string[] {
									"RalnoVia.ViewScape", 
									"QuataVio",
									"RalnoVia",
									"System",
									"Mscorlib"
								   };

				NamespaceMap[] maps = new NamespaceMap[] {
								   new NamespaceMap(DefaultNamespace, "RalnoVia.ViewScape", "RalnoVia.ViewScape"),
								   new NamespaceMap(DefaultNamespace, "RalnoVia.ViewScape", "RalnoVia.ViewScape.Widgets"),
								   new NamespaceMap(DefaultNamespace, "RalnoVia.ViewScape", "RalnoVia.ViewScape.Services"),
								   new NamespaceMap(DefaultNamespace, "RalnoVia.ViewScape", "RalnoVia.ViewScape.Input"),
								   new NamespaceMap(DefaultNamespace, "RalnoVia", "RalnoVia"),
								   new NamespaceMap(DefaultNamespace, "RalnoVia", "RalnoVia.Action"),
								   new NamespaceMap(DefaultNamespace, "RalnoVia", "RalnoVia.Commands"),
								   new NamespaceMap(DefaultNamespace, "RalnoVia", "RalnoVia.Configuration"),
								   new NamespaceMap(DefaultNamespace, "RalnoVia", "RalnoVia.Menus"),
								   new NamespaceMap(DefaultNamespace, "System", "System"),
								   new NamespaceMap(DefaultNamespace, "Mscorlib", "System")
							   };
				return new Mapper(assemblies, maps );
			}
		}

		public void AddMapping(string xmlNamespace, string clrNamespace, string assemblyName)
		{
			// An assembly name is appended only if it is not already listed, which keeps the two
			// arrays the same length and aligned by index.
			bool append = true;
			if ( _assemblyNames != null && Array.IndexOf(_assemblyNames, assemblyName) != -1 )
				append = false;

			if ( append )
			{
				string[] tempAssemblies = new string[(_assemblyNames == null ? 1 : _assemblyNames.Length+1)];
				if ( _assemblyNames != null )
					_assemblyNames.CopyTo(tempAssemblies, 0);
				tempAssemblies[tempAssemblies.Length-1] = assemblyName;
				_assemblyNames = tempAssemblies;


                Assembly[] tempAsms = new Assembly[_assemblyNames.Length];
				if ( _assemblies != null )
					_assemblies.CopyTo(tempAsms, 0);
				tempAsms[tempAsms.Length-1] = null;
				_assemblies = tempAsms;
			}


			// The new map goes to index 0, and lookups stop at the first match, so the most
			// recently added mapping wins.
			NamespaceMap[] temp = new NamespaceMap[(_namespaceMaps == null ? 1 : _namespaceMaps.Length+1)];
			if ( _namespaceMaps != null )
				_namespaceMaps.CopyTo(temp, 1);
			temp[0] = new NamespaceMap(xmlNamespace,assemblyName, clrNamespace);
			_namespaceMaps = temp;
		}


		/// <summary>
		/// Cache key pairing a namespace URI with a local name. Equality compares both strings by
		/// value and the hash XORs both hashes, so the constructor needs both strings to be
		/// non-null.
		/// </summary>
		private class TwoStringKey
		{
			int _hashCode;
			string _first;
			string _second;

			public TwoStringKey(string first, string second)
			{
				_hashCode = first.GetHashCode() ^ second.GetHashCode();
                _first = first;
				_second = second;
			}
			
			public override bool Equals(object obj)
			{
				TwoStringKey ts = obj as TwoStringKey;
				if ( ts != null && ts._first == _first && ts._second == _second )
					return true;
				return false;
			}

			public override int GetHashCode()
			{
                return _hashCode;
			}
		}

		/// <summary>
		/// Unlike _GetType, this expects localName to be fully qualified already. It accepts a map
		/// only when localName begins with that map's CLR namespace, so a map for System accepts
		/// System.Uri but not Uri.
		/// </summary>
		public Type GetTypeFromFullClassname(string namespaceUri, string localName)
		{
			if ( _assemblyNames == null || _namespaceMaps == null )
				return null;
			
			TwoStringKey ts = new TwoStringKey(namespaceUri, localName);

			Type t = (Type) _types[ts];
			if ( t != null )
				return t;

			foreach( NamespaceMap map in _namespaceMaps )
			{
				if ( map.NamespaceUri != namespaceUri )
					continue;

				int index = -1;
				while(true)
				{
					index = Array.IndexOf(_assemblyNames, map.AssemblyName, index+1);
					if ( index == -1 )
                        break;
					
					Assembly assem = null;
					if ( _assemblies[index] == null )
					{
						assem = Assembly.LoadWithPartialName(map.AssemblyName);
						if ( assem == null )
						{
							assem = LoadAssemblyFromFile(map.AssemblyName);
							if ( assem == null )
								break;
						}

						_assemblies[index] = assem;						
					}
					else
					{
						assem = _assemblies[index];
					}

					if ( localName.IndexOf(map.AssemblyNamespace) != 0 )
						continue;

					t = assem.GetType(localName, false);
                    if ( t != null )
						break;
				}
				if ( t == null )
					continue;

				_types[ts] = t;
				return t;
			}
			return null;
		}
		

		/// <summary>
		/// A name with no dot is resolved through _GetType. For Parent.Child, Parent is resolved
		/// first and then its public nested type Child is returned. Both cases try the given URI
		/// and then the default one. For example, Menu.Item under a custom URI looks for Menu in
		/// that URI, then in the default URI, and returns Menu's nested Item if there is one.
		/// </summary>
		public Type GetType(string namespaceUri, string localName)
		{
			Type t = null;
			
			int index = localName.IndexOf('.');
			if ( index == -1 )
			{
				t = _GetType(namespaceUri, localName);
				
				if ( t == null && namespaceUri != DefaultNamespace )
					return _GetType(DefaultNamespace, localName);

				return t;
			}

			TwoStringKey ts = new TwoStringKey(namespaceUri, localName);

			t = (Type) _types[ts];
			if ( t != null )
				return t;

			// Only the text before the first dot is treated as the parent; everything after it is
			// passed as the nested name.
			string parentClassname = localName.Substring(0, index);
			t = _GetType(namespaceUri, parentClassname);

			if ( t == null && namespaceUri != DefaultNamespace )
				t = _GetType(DefaultNamespace, parentClassname);
            

			if ( t == null )
				return null;
            
			t = t.GetNestedType(localName.Substring(index+1));
			if ( t != null )
				_types[ts] = t;
            
			return t;
		}


		/// <summary>
		/// Qualifies a bare name with the map's CLR namespace, so with a map for RalnoVia.Action,
		/// Foo becomes RalnoVia.Action.Foo; a name that already contains a dot is used as given.
		/// </summary>
		private Type _GetType(string namespaceUri, string localName)
		{		
			if ( _assemblyNames == null || _namespaceMaps == null )
				return null;
			
			TwoStringKey ts = new TwoStringKey(namespaceUri, localName);

			Type t = (Type) _types[ts];
			if ( t != null )
				return t;

			foreach( NamespaceMap map in _namespaceMaps )
			{
				if ( map.NamespaceUri != namespaceUri )
					continue;

				int index = -1;
				// Tries each further occurrence of the assembly name until a type is found or the
				// occurrences run out.
				do
				{
					index = Array.IndexOf(_assemblyNames, map.AssemblyName, index+1);
					if ( index == -1 )
						break;
					
					Assembly assem = null;
					if ( _assemblies[index] == null )
					{
						assem = Assembly.LoadWithPartialName(map.AssemblyName);
						if ( assem == null )
						{
							assem = LoadAssemblyFromFile(map.AssemblyName);
							if ( assem == null )
								break;
						}
				
						_assemblies[index] = assem;						
					}
					else
					{
						assem = _assemblies[index];
					}

					string fullLocalName;
					if ( localName.IndexOf('.') == -1 )
						fullLocalName = map.AssemblyNamespace + "." + localName;
					else
						fullLocalName = localName;

					t = assem.GetType(fullLocalName, false);

				} while(t == null);

				if ( t == null )
					continue;
				
				_types[ts] = t;
				return t;
			}
			return null;
		}

		/// <summary>
		/// Looks up a directory for this assembly, falling back to the one registered under the
		/// empty name, and appends .dll when the name lacks it. Returns null if no directory is set
		/// or the file does not exist.
		/// </summary>
		private Assembly LoadAssemblyFromFile(string assemblyName)
		{
			if ( _assemblyPaths == null )
				return null;

			string path = _assemblyPaths[assemblyName] as string;
			if ( path == null )
			{
				path = _assemblyPaths[string.Empty] as string;
				if ( path == null )
					return null;
			}

			if ( assemblyName.IndexOf(".dll") == -1 )
				assemblyName += ".dll";

			string fullName = Path.Combine(path, assemblyName);
			if ( !File.Exists(fullName) )
				return null;

			return Assembly.LoadFrom(fullName);
		}

		Hashtable _assemblyPaths;
		/// <summary>
		/// A null assembly name registers the fallback directory, used for any assembly without its
		/// own entry.
		/// </summary>
		public void SetAssemblyPath(string assemblyName, string assemblyPath)
		{
			if ( assemblyName == null )
				assemblyName = string.Empty;
			if ( _assemblyPaths == null )
				_assemblyPaths = new Hashtable();
			_assemblyPaths[assemblyName] = assemblyPath;
		}

		/// <summary>
		/// Each map goes through AddMapping and so lands ahead of earlier ones, which means the
		/// last map in the array is searched first. Returns the same instance for chaining.
		/// </summary>
		public Mapper Combine(NamespaceMap[] namespaceMaps)
		{
			if ( namespaceMaps != null )
			{
				foreach(NamespaceMap nsm in namespaceMaps )
				{
					AddMapping(nsm.NamespaceUri, nsm.AssemblyNamespace, nsm.AssemblyName );
				}
			}
			return this;
		}
	}
}
