/*
 * Plays a named sound when the button state matches. The name is first tried, ignoring case, as a
 * Sound enum member; otherwise it is passed as a raw string to Sounds.Instance.PlaySoundAlways.
 * The name is saved in a required Sound XML attribute.
 */
using System;
using System.Xml;
using RalnoVia.Util;
using RalnoVia.Firefly.UI;

namespace RalnoVia.Firefly.Core
{
	/// <summary>
	/// A PlaySoundAction represents a SoundPlayer that needs to play one of the
	/// system sounds.
	/// </summary>
	public class PlaySoundAction : Action
	{
		private string m_sSound = "";
		public string SoundToPlay {
			get {
				return m_sSound;
			}
			set {
				m_sSound = value;
			}
		}

		public PlaySoundAction() {
		}

		public PlaySoundAction(string sIn) {
			m_sSound = sIn;
		}

		public PlaySoundAction(Sound sndSoundToPlay) {
			m_sSound = "";
			m_sSound = sndSoundToPlay.ToString();
		}

		public override bool Execute(IntPtr ipIn, FireflyButton fbIn, FireflyButtonState fbsIn) {
			if (CheckState(fbsIn)) {
				try {
					// Enum.Parse throws on names outside the Sound enum, which sends them to the
					// string overload below.
					Sound sTemp = (Sound)Enum.Parse(typeof(Sound), m_sSound, true);
					Sounds.Instance.PlaySoundAlways(sTemp);
				} catch {
					Sounds.Instance.PlaySoundAlways(m_sSound);
				}
				return true;
			} else {
				return false;
			}
		}

		public override XmlElement GetXmlElement(XmlDocument xdIn) {
			XmlElement xeTemp = base.GetXmlElement(xdIn);
			xeTemp.SetAttribute("Sound", m_sSound);
			return xeTemp;
		}

		public override void SetXmlElement(XmlElement xeIn) {
			// An empty or missing Sound attribute throws before the base reads the activation
			// state.
			m_sSound = xeIn.GetAttribute("Sound");

			if ("" == m_sSound)
			{
				throw new ArgumentException("XmlElement does not contain a valid PlaySoundAction.  It is missing the Sound attribute.");
			}

			base.SetXmlElement(xeIn);
		}
	}
}
