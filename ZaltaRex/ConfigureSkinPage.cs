/*
 * Lists skin XML files from the skins directory as menu items and shows a preview of the
 * highlighted one. The activated skin gets a check image and its file name is stored as
 * CurrentSkin, which Commit saves. Moving the highlight only updates the preview, while activation
 * changes CurrentSkin. Load reads the saved name before listing files, so the matching file is
 * activated as it is added.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;
using RalnoVia.Configuration;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;
using RalnoVia;
using RalnoVia.Apps;

namespace RalnoVia.BeyondMedia.SetupWizard
{
    public class ConfigureSkinPage : WizardPage
    {
        private TextList _skinMenu;
        private Window _skinPreview;
        private TextWindow _skinPreviewName;
        private string _currentSkin = string.Empty;
        private string _checkImage = string.Empty;
        /// <summary>
        /// -1 means no item currently shows the check image.
        /// </summary>
        private int _currentSkinIndex = -1;
        private double _checkImagePadding = 0.2;
        private double _itemTextOffsetPercent = 14;

        public ConfigureSkinPage()
        {
            _skinMenu = new TextList();
            _skinMenu.GridPadding = 0.01;
            _skinMenu.VisibleItems = 3;
            Add(_skinMenu);
            _skinMenu.Focus();
            _skinMenu.SelectedIndexChanged += OnSelectedIndexChanged;
            _skinMenu.ItemActivated += OnItemActivated;

            _skinPreview = new Window();
            Add(_skinPreview);

            _skinPreviewName = new TextWindow();
            Add(_skinPreviewName);
        }

        /// <summary>
        /// Selects the item, clears the check image from the previously activated item, sets it on
        /// this one, and stores the file name. Items whose Value is not SkinInformation keep the
        /// check but leave CurrentSkin unchanged.
        /// </summary>
        private void ActivateItem(TextListItem item)
        {
            _skinMenu.SelectedIndex = _skinMenu.Items.IndexOf(item);

            if (_currentSkinIndex != -1)
            {
                TextImageListItem oldSkin = _skinMenu.Items[_currentSkinIndex] as TextImageListItem;
                if (oldSkin != null)
                {
                    oldSkin.Image = string.Empty;
                }
            }

            _currentSkinIndex = _skinMenu.SelectedIndex;

            TextImageListItem skin = _skinMenu.SelectedItem as TextImageListItem;
            if (skin != null)
            {
                skin.Image = _checkImage;
            }

            SkinInformation skinInfo = _skinMenu.SelectedItem.Value as SkinInformation;
            if (skinInfo == null)
            {
                return;
            }

            CurrentSkin = skinInfo.FileName;
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // Highlighting only changes the preview image and the name shown, which is the file
            // name without extension.
            SkinInformation skinInfo = _skinMenu.SelectedItem.Value as SkinInformation;
            if (skinInfo == null)
            {
                return;
            }

            _skinPreview.Background = skinInfo.SkinPreview;
            _skinPreviewName.Text = Path.GetFileNameWithoutExtension(skinInfo.FileName);
        }

        private void OnItemActivated(object sender, ItemActivatedArgs args)
        {
            ActivateItem(_skinMenu.SelectedItem);
            args.Handled = true;
        }

        /// <summary>
        /// FileName holds just the file name, such as Blue.xml. SkinPreview holds a full path, or
        /// an empty string when the skin names no preview.
        /// </summary>
        private class SkinInformation
        {
            public string FileName;
            public string SkinPreview;

            public SkinInformation(string _fileName, string _skinPreview)
            {
                FileName = _fileName;
                SkinPreview = _skinPreview;
            }
        }

        public double CheckImagePadding
        {
            get { return _checkImagePadding;  }
            set { _checkImagePadding = value; }
        }

        public double ItemTextOffsetPercent
        {
            get { return _itemTextOffsetPercent; }
            set { _itemTextOffsetPercent = value; }
        }
                
        public TextList SkinMenu
        {
            get { return _skinMenu;  }
        }

        public Window SkinPreview
        {
            get { return _skinPreview; }
        }

        public TextWindow SkinPreviewName
        {
            get { return _skinPreviewName; }
        }

        public string CurrentSkin
        {
            get { return _currentSkin; }
            set { _currentSkin = (value != null ? value : string.Empty); }
        }

        public string CheckImage
        {
            get { return _checkImage; }
            set { _checkImage = (value != null ? value : string.Empty); }
        }

        public override void Load()
        {
            // A null stored value becomes an empty string through the CurrentSkin setter.
            CurrentSkin = GetSettingValue(this, typeof(string)) as string;

            DirectoryInfo skinsDir = new DirectoryInfo(RalnoVia.Apps.BeyondMedia.SkinsDirectory);
            if (skinsDir.Exists)
            {
                FileInfo[] files = skinsDir.GetFiles();
                foreach (FileInfo file in files)
                {
                    // Exact, case-sensitive match, so a file named Skin.XML is skipped.
                    if (file.Extension != ".xml")
                    {
                        continue;
                    }

                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(file.FullName);

                    // Only files whose root element is BeyondMediaSkin are listed.
                    XmlNode skin = doc.SelectSingleNode("BeyondMediaSkin");
                    if (skin == null)
                    {
                        continue;
                    }

                    string skinPreviewFilename = string.Empty;
                    XmlNode skinPreviewNode = skin.SelectSingleNode("SkinPreview");
                    if (skinPreviewNode != null)
                    {
                        // The Path attribute is resolved against the skin file's folder. For
                        // Skins\Blue.xml with Path="blue.png", the preview becomes Skins\blue.png.
                        skinPreviewFilename = ((XmlElement)skinPreviewNode).GetAttribute("Path");
                        if (skinPreviewFilename != string.Empty && skinPreviewFilename != null)
                        {
                            skinPreviewFilename = Path.Combine(Path.GetDirectoryName(file.FullName), skinPreviewFilename);
                        }
                    }

                    // Items start without a check image, and their text is the file name without
                    // extension.
                    TextImageListItem item = new TextImageListItem(Path.GetFileNameWithoutExtension(file.Name), string.Empty, new SkinInformation(file.Name, skinPreviewFilename));
                    _skinMenu.AddItem(item);

                    item.ImagePadding = CheckImagePadding;
                    item.TextOffsetPercent = ItemTextOffsetPercent;

                    // Case-insensitive comparison, so a stored Blue.XML still activates blue.xml.
                    if (_currentSkin.ToLower() == file.Name.ToLower())
                    {
                        ActivateItem(item);
                    }
                }
            }
        }

        public override void Commit()
        {
            SetSettingValue(this, CurrentSkin);
        }

        public override bool SummarizeActions(ArrayList items)
        {
            RalnoVia.ViewScape.Widgets.TextPane.Indent Indent = new RalnoVia.ViewScape.Widgets.TextPane.Indent();
            // Shows the chosen skin name without extension. An empty CurrentSkin yields an empty
            // name.
            Indent.AddText(string.Format(_summaryFormat, Path.GetFileNameWithoutExtension(CurrentSkin)));
            items.Add(Indent);
            items.Add(new RalnoVia.ViewScape.Widgets.TextPane.Break());
            return true;
        }
    }
}
