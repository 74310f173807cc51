/*
 * Drives the mouse from button events. Movement types move the cursor by a step that grows while
 * the button repeats. Click types send a press and release pair through SendInput. The
 * acceleration counter is static, so all MouseAction instances share it. The type comes from a
 * Type XML attribute, and None is rejected.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using RalnoVia.Util;
using RalnoVia.Firefly.Settings;
using System.Drawing;

namespace RalnoVia.Firefly.Core
{
	/// <summary>
	/// A MouseAction defines any number of mouse commands that Firefly can interpret.
	/// </summary>
	public class MouseAction : Action
	{
		protected MouseActionType m_mat;
		protected DateTime m_dLastCall = DateTime.Now;
		protected FireflyButton m_fbLastButton = FireflyButton.None;
		/// <summary>
		/// Static: a Repeat on any movement action grows it, and any other firing state on any
		/// movement action resets it to zero.
		/// </summary>
		protected static uint m_uiMouseAcceleration = 0x00;

		public MouseAction() {
			m_mat = MouseActionType.None;
		}

		// Do a complete mouse move
		protected void MoveMouseOnce() {
			Point p = new Point(0,0);
			// Step = MouseRate + acceleration. For example, with rate 5, delta 2 and two repeats,
			// the step is 5 + 4 = 9, so Up moves by (0, -9); types other than the four directions
			// leave the move at (0, 0).
			int iOffset = (int)(Config.Instance.MouseRate + m_uiMouseAcceleration);
			switch (m_mat) {
				case MouseActionType.Down : p = new Point(0,iOffset); break;
				case MouseActionType.Up : p = new Point(0,-iOffset); break;
				case MouseActionType.Left : p = new Point(-iOffset,0); break;
				case MouseActionType.Right : p = new Point(iOffset,0); break;
			}

			Cursor.Position = new System.Drawing.Point(
				Cursor.Position.X + p.X,
				Cursor.Position.Y + p.Y);
		}

		public override bool Execute(IntPtr ipIn, FireflyButton fbIn, FireflyButtonState fbsIn) {
			if (!CheckState(fbsIn)) {
				return false;
			}

			if (m_mat == MouseActionType.None) {
				return false;
			}

			// Relies on the enum order: movement types sort below ClickLeft and click types sort
			// at or above it.
			if (m_mat < MouseActionType.ClickLeft) // One of the movement actions
			{
				m_dLastCall = DateTime.Now;
				m_fbLastButton = fbIn;

				// If we are repeating then do a mouse move - else zero out our mouse acceleration
				if (fbsIn == FireflyButtonState.Repeat) {
					// The delta is added before moving, so even the first repeat moves faster than
					// the initial press.
					m_uiMouseAcceleration += Config.Instance.MouseAccelerationDelta;
					MoveMouseOnce();
				} else {
					m_uiMouseAcceleration = 0x00;
					MoveMouseOnce();
				}

				return true;
			} else if (m_mat >= MouseActionType.ClickLeft)  { // One of the click actions

				// We are only interested in down events
				if (fbsIn == FireflyButtonState.Down) {
					// Only Down sends a click, so one press clicks once; Repeat or ButtonUp states
					// let through by the activation mode still return true without input.
					INPUT[] iEvents = new INPUT[2];
					iEvents[0].type = iEvents[1].type = INPUTType.Mouse;
					iEvents[0].mi.dx = iEvents[1].mi.dx = Cursor.Position.X;
					iEvents[0].mi.dy = iEvents[1].mi.dy = Cursor.Position.Y;
					iEvents[0].mi.mouseData = iEvents[1].mi.mouseData = 0x00;
					iEvents[0].mi.time = iEvents[1].mi.time = 0x00;
					iEvents[0].mi.dwExtraInfo = iEvents[1].mi.dwExtraInfo = RalnoVia.Util.Helpers.Key.GetMessageExtraInfo();

					// A click type other than ClickLeft or ClickRight leaves both dwFlags at zero,
					// and the pair is still sent.
					switch (m_mat) {
						case MouseActionType.ClickLeft :
						{
							iEvents[0].mi.dwFlags = (int)MOUSEEVENTF.LEFTDOWN;
							iEvents[1].mi.dwFlags = (int)MOUSEEVENTF.LEFTUP;
						}
							break;

						case MouseActionType.ClickRight:
						{
							iEvents[0].mi.dwFlags = (int)MOUSEEVENTF.RIGHTDOWN;
							iEvents[1].mi.dwFlags = (int)MOUSEEVENTF.RIGHTUP;
							break;
						}
					}

					RalnoVia.Util.Helpers.Key.SendInput(2,iEvents,Marshal.SizeOf(iEvents[0]));
				}

				return true;

			} else {
				return false;
			}
		}

		public override XmlElement GetXmlElement(XmlDocument xdIn) {
			XmlElement xeTemp = base.GetXmlElement(xdIn);
			xeTemp.SetAttribute("Type",m_mat.ToString());
			return xeTemp;
		}

		public override void SetXmlElement(XmlElement xeIn) {
			// Reset to None first, so a failed parse (printed, not thrown) leaves None and ends in
			// the ArgumentException below.
			m_mat = MouseActionType.None;
			try {
				m_mat = (MouseActionType)Enum.Parse(typeof(MouseActionType),xeIn.GetAttribute("Type"),true);
			} catch (Exception e) {
				RalnoVia.Util.Helpers.AppException.PrintException(e);
			}

			if (m_mat == MouseActionType.None) {
				throw new ArgumentException("The incoming xml does not have a valid type attribute");
			}

			base.SetXmlElement(xeIn);
		}
	}
}
