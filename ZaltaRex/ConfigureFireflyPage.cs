/*
 * Offers to link an external launcher profile to this application, and is available only when the
 * registry key checked by IsFireflyInstalled exists. The Options list is supplied from outside,
 * and activating any option advances the wizard. On Commit, if the selected option carries
 * Associate = true, the page rewrites Global.xml in the profiles directory so five buttons launch
 * the application's executable with start-screen arguments. Failures in Commit and
 * SummarizeActions are swallowed.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using RalnoVia.Configuration;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;

using Microsoft.Win32;
using RalnoVia;
using RalnoVia.Apps;

namespace RalnoVia.BeyondMedia.SetupWizard
{
    public class ConfigureFireflyPage : WizardPage
    {
        /// <summary>
        /// Attached flag read from the selected option. Options without it count as false, meaning
        /// no association.
        /// </summary>
        public static readonly DependencyProperty AssociateProperty = DependencyProperty.RegisterAttached("Associate", typeof(bool), typeof(ConfigureFireflyPage), false);
        private bool _isAvailable;
        private BaseList _options;

        public ConfigureFireflyPage()
        {
            // Availability is computed once, when the page is constructed.
            _isAvailable = IsFireflyInstalled();
        }

        public static bool IsFireflyInstalled()
        {
            RegistryKey fireflyKey;

            fireflyKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\RalnoVia Media\Firefly");
            if (fireflyKey == null)
            {
                return false;
            }
            fireflyKey.Close();

            return true;
        }

        public override bool IsAvailable
        {
            get { return _isAvailable; }
        }

        public BaseList Options
        {
            get { return _options; }
            // Detaches the handler and removes the old list before attaching the new one. Setting
            // null leaves the page with no list.
            set
            {
                if (_options != null)
                {
                    _options.ItemActivated -= OnOptionSelected;
                    Remove(_options);
                }

                _options = value;
                if (_options == null)
                {
                    return;
                }

                _options.ItemActivated += OnOptionSelected;
                Add(_options);
                _options.Focus();
            }
        }

        private void OnOptionSelected(object sender, ItemActivatedArgs args)
        {
            WizardFrame.NavigateNext();
        }

        //
        // XML Skin Helper Functions
        //
        private void SetActionElement(XmlDocument doc, string button, string description, string program, string arguments)
        {
            XmlNode existingAction = doc.DocumentElement.SelectSingleNode("Actions[ @Button = '" + button + "']");

            XmlElement action = existingAction as XmlElement;
            if (action != null)
            {
                // Clear all the old actions
                action.RemoveAll();
            }
            else
            {
                action = doc.CreateElement("Actions");
            }

            action.SetAttribute("Button", button);
            action.SetAttribute("Description", description);

            XmlElement launchAction = doc.CreateElement("LaunchAction");
            launchAction.SetAttribute("Button", button);
            launchAction.SetAttribute("ActivationState", "Down");
            launchAction.SetAttribute("Program", program);
            launchAction.SetAttribute("Description", description);
            launchAction.SetAttribute("Arguments", arguments);
            action.AppendChild(launchAction);

            XmlElement playSoundAction = doc.CreateElement("PlaySoundAction");
            playSoundAction.SetAttribute("ActivationState", "Down");
            playSoundAction.SetAttribute("Sound", "Select");
            action.AppendChild(playSoundAction);

            if (existingAction == null)
            {
                doc.DocumentElement.AppendChild(action);
            }
        }

        public override void Commit()
        {
            try
            {
                // With no list or no selection, the exception lands in the catch and nothing is
                // written.
                bool associate = (bool)_options.SelectedItem.GetValue(AssociateProperty);
                if (!associate)
                {
                    return;
                }

                RegistryKey appKey;
                string executablePath;
                appKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\RalnoVia Media\Beyond Media");
                if (appKey == null)
                {
                    return;
                }

                // The executable path joins the InstallDir and GUIExecutable values from the
                // application's key.
                executablePath = Path.Combine((string)appKey.GetValue("InstallDir"), (string)appKey.GetValue("GUIExecutable"));
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                string globalSkin = Path.Combine(Firefly.FireflyProfilesDirectory, "Global.xml");

                XmlDocument doc = new XmlDocument();
                // With no resolver, no external resources are fetched while loading.
                doc.XmlResolver = null;
                doc.Load(globalSkin);

                SetActionElement(doc, "Video", "Beyond Video", executablePath, "/startscreen video");
                SetActionElement(doc, "DVD", "Beyond DVD", executablePath, "/startscreen dvd");
                SetActionElement(doc, "Photos", "Beyond Photos", executablePath, "/startscreen photos");
                SetActionElement(doc, "Music", "Beyond Music", executablePath, "/startscreen music");
                // This button launches the application with no start-screen argument.
                SetActionElement(doc, "Firefly", "Beyond Media", executablePath, "");

                doc.Save(globalSkin);
            }
            catch
            {
                // Ignore exceptions.
            }
        }

        /// <summary>
        /// Adds a summary line only when association is chosen. Any failure omits the line, and the
        /// method always returns true.
        /// </summary>
        public override bool SummarizeActions(ArrayList items)
        {
            try
            {
                bool associate = (bool)_options.SelectedItem.GetValue(AssociateProperty);
                if (associate)
                {
                    RalnoVia.ViewScape.Widgets.TextPane.Indent Indent = new RalnoVia.ViewScape.Widgets.TextPane.Indent();
                    Indent.AddText(_summaryFormat);
                    items.Add(Indent);
                    items.Add(new RalnoVia.ViewScape.Widgets.TextPane.Break());
                }
            }
            catch
            {
            }

            return true;
        }
    }
}
