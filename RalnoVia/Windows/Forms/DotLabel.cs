/*
 * Label that trims its text with a trailing "..." to fit its width. The full text stays in m_sText
 * while base.Text shows the trimmed form. Each resize restores the full text and, if
 * PreferredWidth is too wide, searches for the longest prefix that fits. Bounds are saved and
 * restored around each text change so the label keeps its size.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RalnoVia.Util.Helpers;

namespace RalnoVia.Windows.Forms {
	[DesignerCategory("Code")]
	public class DotLabel : Label {
		protected string m_sText = "";

		public DotLabel() {
		}

		public override string Text {
			get {
				return base.Text;
			}
			set {
				m_sText = value;
				base.Text = value;
			}
		}

		protected override void OnResize(EventArgs e) {
			Rectangle rectOld = Bounds;
			base.Text = m_sText;
			Bounds = rectOld;

			if (m_sText != "") {
				if (PreferredWidth > ClientSize.Width) {
					int iMiddle = m_sText.Length / 2;
					int i = iMiddle;

					// Halving steps find an approximate prefix length; the loop after this one
					// then shortens one character at a time until the text fits.
					while (i > 0) {
						i /= 2;
						rectOld = Bounds;
						base.Text = m_sText.Substring(0, iMiddle) + "...";
						Bounds = rectOld;

						if (PreferredWidth > ClientSize.Width)
							iMiddle -= i;
						else
							iMiddle += i;
					}
					while ((PreferredWidth > ClientSize.Width) && (iMiddle > 0)) {
						iMiddle--;
						rectOld = Bounds;
						base.Text = m_sText.Substring(0, iMiddle) + "...";
						Bounds = rectOld;
					}
				}
			}

			base.OnResize(e);
		}

		public void InvokeResize() {
			this.OnResize(EventArgs.Empty);
		}

	}

	public class AutoResizeDotLabel : DotLabel {
		public AutoResizeDotLabel() : base() {
		}

		public override string Text {
			get {
				return base.Text;
			}
			set {
				base.Text = value;
				this.OnResize(EventArgs.Empty);
			}
		}
	}
}
