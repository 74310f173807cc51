/*
 * A base wizard page holding the heading, next-page, button and summary data that a wizard frame
 * reads, plus virtual hooks with default behaviour. Attached SettingName properties tie any
 * dependency object to a named SingletonConfig setting, read and written through the static
 * helpers. On the MouseActive and MouseInactive messages the page records the state and walks its
 * window tree, fading in or out every AnimationWindow marked with the attached MouseActivated
 * property.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using RalnoVia.ViewScape.Services;

using Configuration = RalnoVia.Configuration;

namespace RalnoVia.ViewScape.Widgets
{
	public class WizardPage : AnimationWindow
	{
		/// <summary>
		/// The setting name is attached to child controls, not only the page; its default is an
		/// empty string.
		/// </summary>
		public static readonly DependencyProperty SettingNameProperty =
			 DependencyProperty.RegisterAttached("SettingName", typeof(string), typeof(WizardPage), string.Empty);
		 
		public static void SetSettingName(DependencyObject d, string settingName)
		{
			if (d == null)
			{
				throw new ArgumentNullException("d");
			}
			d.SetValue(SettingNameProperty, settingName);
		}
	
		public static string GetSettingName(DependencyObject d)
		{
			if (d == null)
			{
				throw new ArgumentNullException("d");
			}
			return d.GetValue(SettingNameProperty) as string;
		}

		public static Configuration.Setting GetSetting(DependencyObject d)
		{
			if (d == null)
				throw new ArgumentNullException("d");

			return SingletonConfig.Instance.GetSettingInfo(d.GetValue(SettingNameProperty) as string);
		}

		/// <summary>
		/// The value is fetched under the object's SettingName and converted by SingletonConfig to
		/// type t; no null check on d is made here.
		/// </summary>
		public static object GetSettingValue(DependencyObject d, Type t)
		{
			object val;
			SingletonConfig.Instance.GetValue(d.GetValue(SettingNameProperty) as string, t, out val);
			return val;
		}

		public static void SetSettingValue(DependencyObject d, object v)
		{
			SingletonConfig.Instance.SetValue(d.GetValue(SettingNameProperty) as string, v);
		}

		public static readonly DependencyProperty MouseActivatedProperty =
			DependencyProperty.RegisterAttached("MouseActivated", typeof(bool), typeof(WizardPage), false);

		/// <summary>
		/// Kept non-null: the NextPage setter stores empty in place of null.
		/// </summary>
		protected string _nextPage = string.Empty;

		protected string _heading = null;
		protected string _subHeading = null;
		protected string _headingImage = null;
		protected WizardButton _enabledButtons = WizardButton.Unknown;
		protected WizardFrame _wizardFrame = null;

		protected string _inputContext = null;

		protected string _summaryFormat = string.Empty;

		protected bool _mouseActive = false;

		public WizardPage()
		{
		}

		public virtual string NextPage
		{
			get { return _nextPage; }
			set { _nextPage = value != null ? value : string.Empty; }
		}

		public virtual string Heading
		{
			get { return _heading; }
			set { _heading = value; }
		}

		public virtual string SubHeading
		{
			get { return _subHeading; }
			set { _subHeading = value; }
		}

		public virtual string HeadingImage
		{
			get { return _headingImage; }
			set { _headingImage = value; }
		}

		public virtual WizardButton EnabledButtons
		{
			get { return _enabledButtons; }
			set { _enabledButtons = value; }
		}

		public virtual string InputContext
		{
			get { return _inputContext; }
			set { _inputContext = value; }
		}

		public virtual bool IsAvailable
		{
			get { return true; }
		}

		public bool MouseActive
		{
			get { return _mouseActive; }
		}

		public virtual string SummaryFormat
		{
			get { return _summaryFormat; }
			set { _summaryFormat = value != null ? value : string.Empty; }
		}

		public WizardFrame WizardFrame
		{
			// Only the first non-null assignment sticks; later assignments are ignored once a
			// frame is set.
			get { return _wizardFrame; } set { if (_wizardFrame == null) { _wizardFrame = value; } }
		}

		public virtual bool ValidateData() { return true; }

		/// <summary>
		/// By default moving forward or back is allowed exactly when ValidateData passes.
		/// </summary>
		public virtual bool OnNext() { return ValidateData(); }
		public virtual bool OnBack() { return ValidateData(); }

		public virtual void Activate() { }
		public virtual void Deactivate() { }

		public virtual void Commit() { }
		public virtual void Load() { }

		public virtual bool SummarizeActions(ArrayList items) { return true; }

		public override void OnKeyDown(object sender, KeyEventArgs e) { base.OnKeyDown(sender, e); }

		public override void OnSSMsg(SSMsgEvent msg)
		{
			// The base handler runs first; only the two mouse messages change _mouseActive.
			base.OnSSMsg(msg);

			switch (msg.Message)
			{
				case SSMsg.MouseActive:
					_mouseActive = true;
					OnMouseActive(this);
					break;

				case SSMsg.MouseInactive:
					_mouseActive = false;
					OnMouseInactive(this);
					break;
			}
		}

		private static void OnMouseActive(AnimationWindow window)
		{
			// Non-AnimationWindow children arrive here as null and are skipped. A window marked
			// MouseActivated fades in and its children are not visited; an unmarked window passes
			// the call to each of its children.
			if (window == null) { return; }

			if ((bool)window.GetValue(MouseActivatedProperty))
			{
				window.FadeIn();
			}
			else
			{
				foreach (Window w in window)
				{
					OnMouseActive(w as AnimationWindow);
				}
			}
		}

		private static void OnMouseInactive(AnimationWindow window)
		{
			// Mirror of OnMouseActive: marked windows fade out, unmarked ones recurse into their
			// children.
			if (window == null) { return; }

			if ((bool)window.GetValue(MouseActivatedProperty))
			{
				window.FadeOut();
			}
			else
			{
				foreach (Window w in window)
				{
					OnMouseInactive(w as AnimationWindow);
				}
			}
		}
	}
}
