// Missing configuration service (base of ViewScape's SingletonConfig): the user's settings kept in a
// PropertyBag file, with a ConfigTemplate (loaded by the Parser) that describes each setting and its default.
using System;
using System.Collections;
using System.IO;
using RalnoVia.Serialization;

namespace RalnoVia.Configuration
{
	/// <summary>The settings described by a template file (Configuration.xml) or a plug-in.</summary>
	public class ConfigTemplate : IAddChild, IEnumerable
	{
		private Hashtable _settings = new Hashtable();
		private ArrayList _orderedSettings = new ArrayList();

		public void AddSettings(ConfigTemplate template)
		{
			if (template == null)
				return;
			foreach (Setting setting in template)
				AddSetting(setting);
		}

		internal Setting GetSetting(string name)
		{
			lock (_settings)
				return _settings[name] as Setting;
		}

		private void AddSetting(Setting setting)
		{
			lock (_settings)
			{
				if (_settings.Contains(setting.Name))
					_orderedSettings.Remove(_settings[setting.Name]);
				_settings[setting.Name] = setting;
				_orderedSettings.Add(setting);
			}
			setting._template = this;
		}

		void IAddChild.AddChild(object child)
		{
			Setting setting = child as Setting;
			if (setting != null)
				AddSetting(setting);
		}

		void IAddChild.AddText(string text)
		{
		}

		public IEnumerator GetEnumerator()
		{
			return ((ArrayList)_orderedSettings.Clone()).GetEnumerator();
		}
	}

	public class Config : IDisposable
	{
		private string _settingsFile;
		private PropertyBag _bag = new PropertyBag();
		private ConfigTemplate _template = new ConfigTemplate();

		/// <summary>Loads the user's settings and the template describing them.</summary>
		public void Initialize(string settingsXml, string templateXml)
		{
			_settingsFile = settingsXml;
			_bag = new PropertyBag();
			if (File.Exists(settingsXml))
				_bag.Load(settingsXml);
			_template = new ConfigTemplate();
			if (File.Exists(templateXml))
				Parser.LoadFile(templateXml, _template);
		}

		/// <summary>Adds the properties of another settings file (not cleared first).</summary>
		public void AddProperties(string xml)
		{
			if (File.Exists(xml))
				_bag.Load(xml, false);
		}

		public ConfigTemplate Template
		{
			get { return _template; }
		}

		public Setting GetSettingInfo(string name)
		{
			if (name == null)
				return null;
			return _template.GetSetting(name);
		}

		public void Save()
		{
			if (_settingsFile != null)
				_bag.Save(_settingsFile);
		}

		public void Dispose()
		{
			Save();
		}

		/// <summary>The stored value, else the template's default; false when neither exists.</summary>
		public bool GetPropertyAsString(string name, out string value)
		{
			if (_bag.GetProperty(name, out value))
				return true;
			Setting setting = GetSettingInfo(name);
			if (setting != null && setting.Default != null)
			{
				value = Convert.ToString(setting.Default, System.Globalization.CultureInfo.InvariantCulture);
				return true;
			}
			value = null;
			return false;
		}

		public bool GetPropertyAsBool(string name, out bool value)
		{
			string text;
			value = false;
			return GetPropertyAsString(name, out text) && bool.TryParse(text, out value);
		}

		public bool GetPropertyAsInt(string name, out int value)
		{
			string text;
			value = 0;
			return GetPropertyAsString(name, out text) && int.TryParse(text, out value);
		}

		public bool GetPropertyAsLong(string name, out long value)
		{
			string text;
			value = 0;
			return GetPropertyAsString(name, out text) && long.TryParse(text, out value);
		}

		/// <summary>A time stored by SetProperty(string, DateTime), its kind kept; DateTime.MinValue when absent.</summary>
		public bool GetPropertyAsDateTime(string name, out DateTime value)
		{
			string text;
			value = DateTime.MinValue;
			return GetPropertyAsString(name, out text)
				&& DateTime.TryParse(text, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out value);
		}

		public bool GetPropertyAsGuid(string name, out Guid value)
		{
			string text;
			value = Guid.Empty;
			if (!GetPropertyAsString(name, out text))
				return false;
			try
			{
				value = new Guid(text);
				return true;
			}
			catch (FormatException)
			{
				return false;
			}
		}

		public bool GetValue(string name, Type type, out object value)
		{
			string text;
			value = null;
			if (!GetPropertyAsString(name, out text))
				return false;
			value = TypeConversion.Convert(text, type);
			return value != null;
		}

		public void SetProperty(string name, string value)
		{
			_bag.SetProperty(name, value);
			ValueUpdated(name);
		}

		public void SetProperty(string name, bool value)
		{
			SetProperty(name, value.ToString());
		}

		public void SetProperty(string name, DateTime value)
		{
			SetProperty(name, value.ToString("o", System.Globalization.CultureInfo.InvariantCulture));
		}

		public void SetValue(string name, object value)
		{
			SetProperty(name, TypeConversion.Convert(value, typeof(string)) as string);
		}

		public bool GetPropertyArray(string name, out PropertyArray array)
		{
			return _bag.GetArray(name, out array);
		}

		public PropertyArray AddPropertyArray(string name)
		{
			PropertyArray array = _bag.AddNewArray(name);
			ValueUpdated(name);
			return array;
		}

		public void SetPropertyArray(string name, ArrayList values)
		{
			PropertyArray array;
			if (!_bag.GetArray(name, out array))
				array = _bag.AddNewArray(name);
			array.Values.Clear();
			array.Values.AddRange(values);
			ValueUpdated(name);
		}

		public bool GetPropertyBag(string name, out PropertyBag bag)
		{
			return _bag.GetBag(name, out bag);
		}

		public bool IsSet(string name)
		{
			return _bag.Contains(name);
		}

		public void Remove(string name)
		{
			_bag.RemoveProperty(name);
			_bag.RemoveArray(name);
			_bag.RemoveBag(name);
			ValueUpdated(name);
		}

		private void ValueUpdated(string name)
		{
			Setting setting = GetSettingInfo(name);
			if (setting != null)
				setting.ValueUpdated();
		}
	}
}
