using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using RalnoVia.Commands;
using RalnoVia.Configuration;
using RalnoVia.Menus;
using RalnoVia.ViewScape.Services;
using RalnoVia.ViewScape.Widgets;
using Xunit;

namespace BeyondMedia.Tests
{
	public class WidgetTests
	{
		static Window Find(Window parent, string id)
		{
			foreach (Window child in parent)
			{
				if (child.ID == id)
					return child;
				Window found = Find(child, id);
				if (found != null)
					return found;
			}
			return null;
		}

		[Fact]
		public void MenuListAndWizardWorkInARunningFrame()
		{
			using (TestFiles files = new TestFiles())
			{
				string items = "";
				for (int i = 0; i < 6; i++)
					items += "<MenuItem Id=\"Item" + i + "\" Label=\"Item " + i + "\" Command=\"Test.Item" + i + "\"/>";
				SingletonMenuManager.Instance.Initialize(files.Write("Menus.xml", "<Menus><Menu Id=\"TestMenu\">" + items + "</Menu></Menus>"));
				files.Write("Plain.xml", "<Skin><ScreenPath Path=\"Plain\"/><DefaultFont Name=\"DejaVu Sans\"/></Skin>");
				Directory.CreateDirectory(Path.Combine(files.Dir, "Plain"));
				files.Write("Plain/MainFrame.xml", "<?Mapping XmlNamespace=\"test\" ClrNamespace=\"BeyondMedia.Tests\" Assembly=\"BeyondMedia.Tests\"?>"
					+ "<Window xmlns:t=\"test\"><t:TestScreen ID=\"Main\" X=\"0\" Y=\"0\" Width=\"640\" Height=\"480\" SkinFilePath=\"Main.xaml\"/></Window>");
				files.Write("Plain/Main.xaml", "<Window>"
					+ "<TextList ID=\"List\" X=\"20\" Y=\"40\" Width=\"260\" Height=\"150\" VisibleItems=\"3\" DefaultItemTextColor=\"White\" HighlightItemTextColor=\"Yellow\" Menu=\"TestMenu\"/>"
					+ "<WizardFrame ID=\"Wizard\" X=\"300\" Y=\"20\" Width=\"320\" Height=\"440\" PageX=\"10\" PageY=\"60\" PageWidth=\"300\" PageHeight=\"300\">"
					+ "<WizardFrame.Pages><PageInfoCollection><PageInfo Id=\"one\" Src=\"One.xaml\" Heading=\"Page one\" EnabledButtons=\"Next\"/>"
					+ "<PageInfo Id=\"two\" Src=\"Two.xaml\" Heading=\"Page two\" EnabledButtons=\"Back, Finish\"/></PageInfoCollection></WizardFrame.Pages></WizardFrame></Window>");
				files.Write("Plain/One.xaml", "<WizardPage><TextWindow X=\"10\" Y=\"10\" Width=\"280\" Height=\"30\" Text=\"Welcome to the wizard\" FontSize=\"24\" Color=\"White\"/></WizardPage>");
				files.Write("Plain/Two.xaml", "<WizardPage><TextWindow X=\"10\" Y=\"10\" Width=\"280\" Height=\"30\" Text=\"All done\" FontSize=\"24\" Color=\"White\"/></WizardPage>");

				ArrayList fired = new ArrayList();
				for (int i = 0; i < 6; i++)
				{
					string name = "Test.Item" + i;
					SingletonCommandManager.Instance.Register(name).Execute += delegate { fired.Add(name); };
				}

				using (SkinForm form = new SkinForm(files.Dir))
				{
					Assert.True(form.CreateGraphicsEnvironment());
					TestScreen screen = ((SkinFrame)form.MainFrame).Screen;
					TextList list = (TextList)Find(screen, "List");
					WizardFrame wizard = (WizardFrame)Find(screen, "Wizard");
					list.Focus();
					Assert.Equal(2, wizard.Pages.Count);
					bool finished = false;
					wizard.Finished += delegate { finished = true; };
					ArrayList pages = new ArrayList();
					Bitmap shot = new Bitmap(640, 480);

					Rectangle selected = Rectangle.Empty;
					Timer timer = new Timer();
					timer.Interval = 1500;
					timer.Tick += delegate
					{
						if (pages.Count > 0)
						{
							timer.Stop();
							selected = ((BaseListItem)list.Items[4]).Bounds;
							form.RenderArea.DrawToBitmap(shot, new Rectangle(0, 0, 640, 480));
							WizardFrame.FinishCommand.Fire();
							form.Close();
							return;
						}
						for (int i = 0; i < 4; i++)
							form.Raise(form, "OnKeyDown", new KeyEventArgs(Keys.Down));
						form.Raise(form, "OnKeyDown", new KeyEventArgs(Keys.Return));
						pages.Add(wizard.CurrentPageIndex);
						WizardFrame.NavigateNextCommand.Fire();
						pages.Add(wizard.CurrentPageIndex);
						WizardFrame.NavigateBackCommand.Fire();
						pages.Add(wizard.CurrentPageIndex);
						WizardFrame.NavigateNextCommand.Fire();
					};
					timer.Start();
					form.Run();
					shot.Save(Path.Combine(Path.GetTempPath(), "BeyondMedia-Widgets.png"), ImageFormat.Png);

					Assert.Equal(6, list.Items.Count);
					Assert.Equal(4, list.SelectedIndex);
					Assert.Equal(4L, list.ScrollBar.Value);
					Assert.True(selected.Top >= 0 && selected.Bottom <= list.Bounds.Height, "the selection scrolled into view: " + selected);
					Assert.Equal(new object[] { "Test.Item4" }, fired.ToArray());
					Assert.Equal(new object[] { 0, 1, 0 }, pages.ToArray());
					Assert.True(finished);
				}
			}
		}

		[Fact]
		public void OptionListChangesASettingWithLeftAndRight()
		{
			using (TestFiles files = new TestFiles())
			{
				SingletonConfig.Instance.Initialize(Path.Combine(files.Dir, "Settings.xml"), files.Write("Configuration.xml",
					"<ConfigTemplate><Setting Name=\"Quality\" Label=\"Quality\" Default=\"Medium\">"
					+ "<SettingValue Label=\"Low\" Value=\"Low\"/><SettingValue Label=\"Medium\" Value=\"Medium\"/><SettingValue Label=\"High\" Value=\"High\"/>"
					+ "</Setting></ConfigTemplate>"));
				Window root = new Window();
				root.Bounds = new Rectangle(0, 0, 640, 480);
				OptionList options = new OptionList();
				options.Width = 400;
				options.Height = 200;
				root.Add(options);
				OptionListItem item = new OptionListItem();
				item.Setting = SingletonConfig.Instance.GetSettingInfo("Quality");
				options.AddItem(item);
				options.ValueChanged += delegate(object sender, ValueChangedEventArgs e) { SingletonConfig.Instance.SetValue(e.SelectedConfigName, e.SelectedValue); };
				options.Focus();
				item.Focus();

				options.OnKeyDown(this, new KeyEventArgs(Keys.Right));
				string value;
				Assert.True(SingletonConfig.Instance.GetPropertyAsString("Quality", out value));
				Assert.Equal("High", value);
				options.OnKeyDown(this, new KeyEventArgs(Keys.Left));
				options.OnKeyDown(this, new KeyEventArgs(Keys.Left));
				SingletonConfig.Instance.GetPropertyAsString("Quality", out value);
				Assert.Equal("Low", value);
				Assert.Equal("Low", item.Selector.SelectedValue);
			}
		}
	}
}
