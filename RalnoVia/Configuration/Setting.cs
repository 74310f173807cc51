/*
 * Describes one configurable setting with a name, label, category, description, type and optional
 * list of selectable values. Values are stored twice: in a hashtable keyed by each value's Id and
 * in a list that keeps insertion order. The AddValue overloads, the DynamicValues setter and
 * IAddChild.AddChild all go through AddValue(SettingValue), which also switches Type to
 * Enumeration. Default prefers the value named by DefaultRef over the plain default. ValueUpdated
 * runs UpdateAction and then raises Changed.
 */
using System;
using System.Collections;
using RalnoVia.Serialization;
using RalnoVia.Action;

namespace RalnoVia.Configuration
{
	public class Setting : IAddChild, IEnumerable
	{
		public Setting()
		{
		}


		public string Name
		{
			get{return this._name;}
			set{
				if(value != null)
					this._name = value;
				else
					this._name = string.Empty;
			}
		}

		public SettingType Type
		{
			get{return _type;}
			set{_type = value;}
		}

		/// <summary>
		/// Label - a human friendly description of what the setting is/does
		/// </summary>
		public string Label
		{
			get{return this._label;}
			set{
				if(value != null)
					this._label = value;
				else
					this._label = string.Empty;
			}
		}

		/// <summary>
		/// The group, within the ConfigTemplate, that this setting is
		/// grouped under
		/// </summary>
		public string Category
		{
			get{return this._category;}
			set{
				if(value != null)
					this._category = value;
				else
					this._category = string.Empty;
			}
		}

		public string Description
		{
			get { return _description; }
			set { _description = value != null ? value : string.Empty; }
		}

		public Hashtable Values
		{
			get{
				// Both collections are created together, so _orderedValues is non-null whenever
				// _values is. AddValue and GetEnumerator rely on that pairing.
				if(_values == null)
				{
					_values = new Hashtable();
					_orderedValues = new System.Collections.ArrayList();
				}
				return _values; 
			}
		}

		public IEnumerable DynamicValues
		{
			set
			{
				// A null sequence is ignored, and items that are not SettingValue are skipped
				// silently.
				if(value == null)
					return;

				SettingValue val;
				foreach(object valObj in value)
				{
					val = valObj as SettingValue;
					if(val != null)
						AddValue(val);
				}
			}
		}
		

		public object Default
		{
			get
			{
				// DefaultRef counts only when it names an Id already present in Values. For
				// example, DefaultRef "low" with a value whose Id is "low" returns that value's
				// Value; otherwise the plain Default is returned.
				if(_defaultRef != null && _values != null && _values.Contains(_defaultRef))
					return ((SettingValue)_values[_defaultRef]).Value;
				else
					return _default;
			}
			set{_default = value;}
		}


		public string DefaultRef
		{
			get
			{
				return this._defaultRef;
			}
			set
			{
				this._defaultRef = value;
			}
		}

		public IAction UpdateAction 
		{
			get{return this._updateAction;}
			set{this._updateAction = value;}
		}


		public bool HasValues()	{
			if(_values == null)
				return false;
			return _values.Count != 0;
		}

		//Adds a selection value using the 'id' as id, and
		//the 'label' as label of the value
		public void AddValue(string id, string label, object value)
		{
			AddValue(new SettingValue(id, label, value));
		}


		//adds a value for a setting without an explicit identifier
		public void AddValue(string label, object value)
		{
			AddValue(null, label, value);
		}


		//Adds a value for a setting
		public void AddValue(SettingValue value)
		{
			if(value == null)
				throw new ArgumentNullException();

			if(_values == null)
			{
				_values = new Hashtable();
				_orderedValues = new ArrayList();
			}
			// The table is keyed by Id, so a second value with the same Id replaces the first in
			// the table while both stay in the ordered list. Values without an id and with
			// non-string Values all share the empty-string key.
			_values[value.Id] = value;
			_orderedValues.Add(value);
			// Adding any value makes the setting an enumeration, overriding whatever Type was set
			// before.
			Type = SettingType.Enumeration;
		}

		public event EventHandler Changed;

		internal void ValueUpdated()
		{
			// The update action runs before Changed subscribers are notified.
			if(_updateAction != null)
				_updateAction.Execute();

			if(Changed != null)
				Changed(this, EventArgs.Empty);
		}

		#region Dependency Properties

		public static readonly DependencyProperty NameProperty = 
			DependencyProperty.RegisterAttached("Name", typeof(string), typeof(Setting));

		#endregion

		#region IAddChild Members

		void IAddChild.AddChild(object child)
		{
			// Children that are not SettingValue are ignored.
			SettingValue val = child as SettingValue;
			if(val != null)
				AddValue(val);
		}

		void IAddChild.AddText(string text)
		{
		}

		#endregion

		#region IEnumerable

		public IEnumerator GetEnumerator()
		{
			if(_values == null)
			{
				_values = new Hashtable();
				_orderedValues = new ArrayList();
			}
			// Enumeration follows insertion order and can include entries whose Id was later
			// replaced in the table.
			return _orderedValues.GetEnumerator();
		}

		#endregion


		//Private storage
		private string		_name = string.Empty;
		private string		_label = string.Empty;
		private string		_category = string.Empty;
		private string		_description = string.Empty;
		private SettingType	_type = SettingType.String;
		private Hashtable	_values;
		private ArrayList	_orderedValues;	//Values in the order they are added
		private object		_default;
		private string		_defaultRef;
		
		private IAction		_updateAction;

		//reference to parent template
		internal ConfigTemplate _template;
	}
}
