/*
 * Changes the system master volume through the Sound helper: it toggles mute or moves the volume
 * down or up by a fixed step. The direction is saved in a Direction XML attribute and is required
 * when loading.
 */
using System;
using System.Xml;
using RalnoVia.Util;

// Helpers
using RalnoVia.Util.Helpers;

namespace RalnoVia.Firefly.Core
{
	/// <summary>
	/// A MasterVolumeAction represents the up/down/mute commands for the master volume control
	/// </summary>
	public class MasterVolumeAction : Action 
	{
		private VolumeDirection m_vdDirection = VolumeDirection.Down;

		public VolumeDirection Direction {
			get {
				return m_vdDirection;
			}
			set {
				m_vdDirection = value;
			}
		}

		/// <summary>
		/// Step passed to Sound.ChangeVolume: Down sends -0.05 and Up sends +0.05.
		/// </summary>
		private double m_dVolumeIncrement = .05;
		
		public MasterVolumeAction() {
		}

		public override bool Execute(IntPtr ipIn, FireflyButton fbIn, FireflyButtonState fbsIn) {
			if (CheckState(fbsIn)) {
				switch (m_vdDirection) {
					case VolumeDirection.Mute:
						Sound.ChangeMute();
						break;
					case VolumeDirection.Down:
						Sound.ChangeVolume(-1* m_dVolumeIncrement);
						break;
					case VolumeDirection.Up:
						// Up clears mute before stepping, so pressing Up while muted both unmutes
						// and raises the volume.
						Sound.SetMute(false);
						Sound.ChangeVolume(m_dVolumeIncrement);
						break;
				}

				return true;
			} else {
				return false;
			}
		}

		public override XmlElement GetXmlElement(XmlDocument xdIn) {
			XmlElement xeTemp = base.GetXmlElement(xdIn);
			xeTemp.SetAttribute("Direction", m_vdDirection.ToString());
			return xeTemp;
		}

		/// <summary>
		/// Parsing ignores case; a missing or unparseable Direction becomes an ArgumentException
		/// before the base attributes are read.
		/// </summary>
		public override void SetXmlElement(XmlElement xeIn) {
			try {
				m_vdDirection = (VolumeDirection)Enum.Parse(typeof(VolumeDirection), xeIn.GetAttribute("Direction"), true);
			} catch {
				throw new ArgumentException("XmlElement does not contain a valid MasterVolumeAction.  It is missing the Direction attribute.");
			}
			base.SetXmlElement(xeIn);
		}
	}
}
