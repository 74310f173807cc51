/*
 * Pairs a text label with a child Selector that fills the right half of the item. The Selector's
 * index-change and click events are re-raised as this item's SelectorValueChanged and Click
 * events, with the item as sender. Assigning a Setting fills the Selector from SingletonConfig's
 * current value for that setting. It also subscribes to the setting's Changed event, so later
 * config changes are pushed back through SelectOption. The Selected override mirrors the selection
 * state onto the Selector's background, highlight image and highlight color.
 */
using System;
using System.Drawing;
using RalnoVia.Configuration;
using RalnoVia.ViewScape.Services;

namespace RalnoVia.ViewScape.Widgets
{
    /// <summary>
    /// Captures the selector's name and value at the moment of change; both are fixed at
    /// construction and exposed read-only.
    /// </summary>
    public class SelectorValueChangedEventArgs : EventArgs
    {
        private string _selectedName;
        private string _selectedValue;

        public SelectorValueChangedEventArgs(string selectedName, string selectedValue)
        {
            _selectedName = selectedName;
            _selectedValue = selectedValue;
        }

        public string SelectedName
        {
            get { return _selectedName; }
        }

        public string SelectedValue
        {
            get { return _selectedValue; }
        }
    }

    /// <summary>
    /// Represents a single option in an options screen along with
    /// a Selector for values.
    /// </summary>
    public class OptionListItem : TextListItem
    {
        /// <summary>
        /// Config key; kept non-null because both InitializeMembers and the ConfigName setter store
        /// empty instead of null.
        /// </summary>
        private string _configOptionName = string.Empty;

        private string _description = string.Empty;

        /// <summary>
        /// Both colors start as Color.Empty and reach the Selector only through the overridden
        /// color setters and the Selected setter.
        /// </summary>
        private Color _defaultOptionsTextColor;
        private Color _highlightOptionsTextColor;

        /// <summary>
        /// Created in InitializeMembers, so it is never null after any constructor runs.
        /// </summary>
        private Selector _options;

        public OptionListItem()
        {
            InitializeMembers();
        }

        public OptionListItem(string text)
            : base(text)
        {
            InitializeMembers();
        }

        public OptionListItem(string text, string configOptionName)
            : base(text)
        {
            InitializeMembers();
            // Must follow InitializeMembers, which resets _configOptionName to empty and would
            // otherwise wipe this value.
            _configOptionName = configOptionName;
        }

        /// <summary>
        /// Creates the Selector, wires its events to this item's handlers, adds it as a child and
        /// gives it focus.
        /// </summary>
        private void InitializeMembers()
        {
            _defaultOptionsTextColor = Color.Empty;
            _highlightOptionsTextColor = Color.Empty;
            _configOptionName = string.Empty;
            _options = new Selector();
            _options.SelectedIndexChanged += new EventHandler(Options_SelectedIndexChanged);
            _options.Click += new EventHandler(Options_Click);
            Add(_options);

            _options.Focus();

            // Defaults are applied only when the runtime type is exactly OptionListItem;
            // subclasses skip this call.
            if (typeof (OptionListItem) == GetType())
                ApplyDefaults();
        }

        [DefaultSkinnableAttribute]
        public override Color DefaultTextColor
        {
            get { return _defaultOptionsTextColor; }
            set
            {
                // An unchanged value returns early, so neither the base class nor the Selector is
                // touched.
                if (_defaultOptionsTextColor == value)
                    return;

                base.DefaultTextColor = value;
                _defaultOptionsTextColor = value;
                _options.DefaultTextColor = _defaultOptionsTextColor;
            }
        }

        [DefaultSkinnableAttribute]
        public override Color HighlightTextColor
        {
            get { return _highlightOptionsTextColor; }
            set
            {
                if (_highlightOptionsTextColor == value)
                    return;

                base.HighlightTextColor = value;
                _highlightOptionsTextColor = value;
                // The highlight color reaches the Selector only while the item is selected;
                // otherwise the Selected setter applies it when the item becomes selected.
                if (Selected) _options.HighlightTextColor = _highlightOptionsTextColor; 
            }
        }

        public string ConfigName
        {
            get { return _configOptionName; }
            set { _configOptionName = value != null ? value : string.Empty; }
        }

        public override bool Selected
        {
            get { return base.Selected; }
            set
            {
                base.Selected = value;

                // The item's own background is reset to DefaultImage on every assignment, whether
                // selecting or deselecting.
                Background = DefaultImage;

                if (!Selected)
                {
                    // When deselected, the Selector loses its background and highlight image, and
                    // its highlight color falls back to the default text color.
                    _options.Background = "";
                    _options.HighlightItemImage = "";
                    _options.HighlightTextColor = _defaultOptionsTextColor;
                }
                else
                {
                    _options.Background = HighlightImage;
                    _options.HighlightItemImage = "SSBM_SettingsScreen_SolidHighlight";
                    _options.HighlightTextColor = _highlightOptionsTextColor;
                }
            }
        }

        /// <summary>
        /// Get a reference to the selector that allows you to manipulate the
        /// Selector object's properties and event handlers.
        /// </summary>
        [DefaultSkinnableAttribute]
        public Selector Selector
        {
            get { return _options; }
        }

        public bool Button
        {
            get { return _options.Button; }
            set { _options.Button = value; }
        }

        public string ButtonText
        {
            // Returns empty when the Selector is not in button mode.
            get { return _options.Button ? _options.SelectedValue : string.Empty; }
            set
            {
                // Setting the text forces button mode and replaces all items with one item whose
                // name and value are both the text, then selects it.
                if (!_options.Button)
                    _options.Button = true;

                _options.Clear();
                AddSelectorItem(value, value);
                _options.SelectedValue = value;
            }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value != null ? value : string.Empty; }
        }

        protected override void SetBoundsInternal(int x, int y, int width, int height)
        {
            // Example: with width 400, height 50, TextOffsetPercent 5 and TextHeightPercent 0.6,
            // the text sits at x 20 with width 180, height 30 and y 10. The Selector sits at x 200
            // with width 180. TextHeightPercent is used as a fraction, while TextOffsetPercent is
            // divided by 100.
            double leftXOffset = (TextOffsetPercent/100.0)*width;
            // width/2 is integer division done before widening to double, so width 401 gives 200.
            double centerX = width/2;
            int textHeight = (int) (height*TextHeightPercent);
            TextWindow.Bounds = new Rectangle((int) leftXOffset, (height - textHeight)/2,
                                              (int) (centerX - leftXOffset), textHeight);

            _options.Bounds = new Rectangle((int) centerX, 0, (int) (centerX - leftXOffset), height);
        }

        public void AddSelectorItem(string itemName, string itemValue)
        {
            _options.AddSelectorItem(itemName, itemValue);
        }

        public void ClearSelectorItems()
        {
            _options.Clear();
        }

        public void SetButtonMode()
        {
            _options.SetButtonMode();
        }

        /// <summary>
        /// SelectorItem children are routed into the Selector instead of becoming children of the
        /// item itself.
        /// </summary>
        protected override void AddChildCore(object child)
        {
            if (child is SelectorItem)
                _options.AddSelectorItem((SelectorItem) child);
            else
                base.AddChildCore(child);
        }

        public event SelectorValueChangedEventHandler SelectorValueChanged;
        public event EventHandler Click;

        /// <summary>
        /// Does nothing without subscribers; otherwise reads the Selector's current name and value
        /// at raise time.
        /// </summary>
        protected void RaiseSelectorValueChangedEvent()
        {
            if (SelectorValueChanged == null) return;

            SelectorValueChangedEventArgs e = new SelectorValueChangedEventArgs(_options.SelectedName,
                                                                                _options.SelectedValue);
            SelectorValueChanged(this, e);
        }

        protected void RaiseButtonClickEvent()
        {
            if (Click == null) return;
            Click(this, EventArgs.Empty);
        }

        private void Options_SelectedIndexChanged(object sender, EventArgs e)
        {
            RaiseSelectorValueChangedEvent();
        }

        private void Options_Click(object sender, EventArgs e)
        {
            RaiseButtonClickEvent();
        }

        private Setting _setting;

        public Setting Setting
        {
            get { return _setting; }
            set
            {
                // Detaches from the previous setting first, so only the current setting's Changed
                // event drives this item.
                if (_setting != null)
                    _setting.Changed -= new EventHandler(OnValueChanged);

                _setting = value;

                // Assigning null only detaches; the text, description and Selector items already
                // present are left as they were.
                if (null == _setting)
                    return;

                _setting.Changed += new EventHandler(OnValueChanged);

                ConfigName = _setting.Name;
                Text = _setting.Label;
                Description = _setting.Description;

                string currentValue;
                // The current value is read from the global config by the setting's name, not from
                // the Setting object.
                SingletonConfig.Instance.GetPropertyAsString(_setting.Name, out currentValue);

                switch (_setting.Type)
                {
                    // String and Boolean settings show their current value as a single button
                    // item.
                    case SettingType.String:
                    case SettingType.Boolean:
                        Selector.SetButtonMode();
                        AddSelectorItem(currentValue, currentValue);
                        break;
                    case SettingType.Enumeration:
                        // Each SettingValue becomes an item labelled with its Label and valued
                        // with Value.ToString().
                        if (_setting.HasValues())
                            foreach (SettingValue e in _setting)
                                AddSelectorItem(e.Label, e.Value.ToString());

                        // A config value not in the list gets an extra item so it can still be
                        // selected; values "1" and "2" with config "7" add an item labelled "User:
                        // 7".
                        if (!Selector.HasValue(currentValue))
                            AddSelectorItem("User: " + currentValue, currentValue);
                        break;
                }
                // Runs for every setting type; types other than the three listed add no items
                // before this selection.
                Selector.SelectedValue = currentValue;
            }
        }

        /// <summary>
        /// Without a setting, this only selects s. String and Boolean settings rebuild the single
        /// item with s. Enumeration settings select s among the existing items.
        /// </summary>
        public void SelectOption(string s)
        {
            if (_setting == null)
            {
                Selector.SelectedValue = s;
                return;
            }

            switch (_setting.Type)
            {
                case SettingType.String:
                case SettingType.Boolean:
                    Selector.Clear();
                    AddSelectorItem(s, s);
                    Selector.SelectedValue = s;
                    break;

                case SettingType.Enumeration:
                    Selector.SelectedValue = s;
                    break;
            }
        }

        /// <summary>
        /// Re-reads the value from config rather than from the event, and returns early when the
        /// Selector already shows it, avoiding a needless rebuild.
        /// </summary>
        private void OnValueChanged(object sender, EventArgs e)
        {
            string val;
            SingletonConfig.Instance.GetPropertyAsString(_setting.Name, out val);
            if (Selector.SelectedValue == val)
                return;
            SelectOption(val);
        }
    }
}
