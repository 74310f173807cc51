/*
 * A wizard page that asks whether the media application should run at startup, using a list whose
 * items each carry the attached RunAtStartup flag. On its first activation it preselects the item
 * matching whether the startup shortcut already exists, falling back to DefaultValue. Commit reads
 * the selected item's flag and either deletes that shortcut or writes it; it also rewrites the
 * BeyondTV startup shortcut, but only if that file is already there. SummarizeActions adds a
 * summary entry only for a "yes" choice, and activating any list item moves the wizard to the next
 * page.
 */
using System.Windows;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using RalnoVia.Apps;
using RalnoVia.Util;
using RalnoVia.Util.Helpers;
using RalnoVia.ViewScape.Widgets;
using static RalnoVia.ViewScape.Widgets.TextPane;

namespace RalnoVia.BeyondMedia.SetupWizard {
    public partial class ConfigureStartupPage : WizardPage {
        /// <summary>
        /// Set on each list item, where true marks the item meaning "run at startup"; the default
        /// is false, so an item without the value counts as "no".
        /// </summary>
        public static readonly DependencyProperty RunAtStartupProperty = DependencyProperty.RegisterAttached("RunAtStartup", typeof(bool), typeof(ConfigureStartupPage), false);

        BaseList _options;

        /// <summary>
        /// The old list is unhooked from the activation handler and removed from the page before
        /// the new one is hooked up, added and focused; assigning null only removes the current
        /// list.
        /// </summary>
        public BaseList Options { 
            get { return _options; }
            set {
                if (_options != null) {
                    _options.ItemActivated -= OnOptionSelected;
                    Remove(_options);
                }

                _options = value;
                if (_options == null)
                    return;

                _options.ItemActivated += OnOptionSelected;
                Add(_options);
                _options.Focus();
            }
        }

        bool _defaultValue = false;
        public bool DefaultValue {
            get { return _defaultValue; }
            set { _defaultValue = value; }
        }

        #region State
        /// <summary>
        /// Makes Activate's preselection run once, so coming back to the page keeps whatever the
        /// user picked.
        /// </summary>
        bool _loaded = false;
        #endregion

        public ConfigureStartupPage() {
        }

        #region WizardPage
        public override void Activate() {
            if (_loaded)
                return;
            _loaded = true;
            // An existing shortcut outranks DefaultValue, so a rerun of the wizard shows the
            // current setting.
            if (File.Exists(Apps.BeyondMedia.StartupShortcutPath)) {
                SelectOption(true);
                return;
            }
            SelectOption(_defaultValue);
        }

        public override void Commit() {
            if (_options == null)
                return;
            try {
                // Any exception from here on, such as having no selected item, is swallowed by the
                // empty catch, and Commit then changes nothing further.
                bool runAtStartup = (bool)_options.SelectedItem.GetValue(RunAtStartupProperty);
                if (runAtStartup == false) {
                    if (File.Exists(Apps.BeyondMedia.StartupShortcutPath)) {
                        FileAndFolder.EnsureReadWrite(Apps.BeyondMedia.StartupShortcutPath);
                        File.Delete(Apps.BeyondMedia.StartupShortcutPath);
                    }
                    return;
                }

                // The shortcut is written to point at the executable, with the install directory
                // as its working directory, and is disposed once saved.
                ShellShortcut startupShortcut = new ShellShortcut(Apps.BeyondMedia.StartupShortcutPath);
                startupShortcut.Path = Apps.BeyondMedia.BeyondMediaExecutablePath;
                startupShortcut.WorkingDirectory = Apps.BeyondMedia.InstallDirectory;
                startupShortcut.Save();
                startupShortcut.Dispose();

                // The BeyondTV shortcut is only refreshed when it already exists; it is never
                // created here.
                if (File.Exists(BeyondTV.BTVStartupShortcutPath)) {
                    startupShortcut = new ShellShortcut(BeyondTV.BTVStartupShortcutPath);
                    startupShortcut.Path = BeyondTV.BTVAgentExecutablePath;
                    startupShortcut.WorkingDirectory = BeyondTV.BTVInstallDirectory;
                    startupShortcut.Save();
                    startupShortcut.Dispose();
                }
            }
            catch {}
        }

        /// <summary>
        /// Returns true on every path, including when nothing is added or an exception is
        /// swallowed.
        /// </summary>
        public override bool SummarizeActions(ArrayList items) {
            if (_options == null)
                return true;
            try {
                bool runAtStartup = (bool)_options.SelectedItem.GetValue(RunAtStartupProperty);
                if (runAtStartup == false)
                    return true;

                Indent indent = new Indent();
                indent.AddText(_summaryFormat);
                items.Add(indent);
                items.Add(new Break());
            }
            catch {}
            return true;
        }
        #endregion

        #region Misc Functions
        /// <summary>
        /// Selects the first item whose flag equals runAtStartup; if no item matches, or there is
        /// no list, the selection is left as it was.
        /// </summary>
        private void SelectOption(bool runAtStartup) {
            if (_options == null)
                return;

            foreach (DependencyObject item in _options.Items) {
                if (runAtStartup == (bool)item.GetValue(RunAtStartupProperty)) {
                    _options.SelectedItem = item as BaseListItem;
                    return;
                }
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Activating an item counts as choosing it and pressing Next.
        /// </summary>
        private void OnOptionSelected(object sender, ItemActivatedArgs args) {
            WizardFrame.NavigateNext();
        }
        #endregion
    }
}
