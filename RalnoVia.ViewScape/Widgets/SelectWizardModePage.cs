/*
 * A wizard page that picks its next page from a list of options. Each list item can carry an
 * attached NextPage string, and the selected item's value replaces the page's own NextPage.
 * Activating an item moves the wizard forward at once. Load preselects DefaultOption.
 */
namespace RalnoVia.ViewScape.Widgets
{
    public class SelectWizardModePage : WizardPage
    {
        public static readonly DependencyProperty NextPageProperty =
                DependencyProperty.RegisterAttached("NextPage", typeof(string), typeof(SelectWizardModePage));

        private BaseList _options;
        private int _defaultOption = -1;

        public SelectWizardModePage()
		{
		}
        public override string NextPage
		{
			get
			{
				// With no list, no selection, or an item whose attached value isn't a string, the
				// page's own NextPage is returned; WizardPage keeps that value non-null.
				if (_options == null) { return base.NextPage; }

				BaseListItem item = _options.SelectedItem;
				if (item == null) { return base.NextPage; }

				string nextPage = item.GetValue(NextPageProperty) as string;
				return nextPage == null ? base.NextPage : nextPage;
			}

			set
			{
				base.NextPage = value;
			}
		}
        public override void Load()
        {
            if (_options == null) { return; }

            // -1 means no default, and the preselect is also skipped while the list has no items.
            if ((_defaultOption != -1) && (_options.Items.Count > 0))
            {
                _options.SelectedIndex = _defaultOption;
            }
        }

        public BaseList Options
        {
            get { return _options; }
            set
            {
                // The old list is unhooked and removed first, so a replaced list neither triggers
                // navigation nor stays among this page's children.
                if (_options != null)
                {
                    _options.ItemActivated -= new ItemActivatedEventHandler(OnOptionSelected);
                    Remove(_options);
                }

                _options = value;

                if (_options != null)
                {
                    // Activating an option (not just moving the selection) calls
                    // WizardFrame.NavigateNext through OnOptionSelected.
                    _options.ItemActivated += new ItemActivatedEventHandler(OnOptionSelected);
                    Add(_options);
                    _options.Focus();
                }
            }
        }

        public int DefaultOption
        {
            get { return _defaultOption; }
            set { _defaultOption = value; }
        }

        private void OnOptionSelected(object sender, ItemActivatedArgs args)
        {
            WizardFrame.NavigateNext();
        }
    }
}
