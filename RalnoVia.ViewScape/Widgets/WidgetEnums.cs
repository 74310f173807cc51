using System;

namespace RalnoVia.ViewScape.Widgets {
	/// <summary>
	/// How buttons are laid out
	/// </summary>
	public enum ButtonAlignment {
		Horizontal,
		Vertical
	}

	/// <summary>
	/// When a pending action is completed
	/// </summary>
	public enum CompletionPhase {
		/// <summary>
		/// Members are distinct bits and can be tested with masks. Always, at 0x10000000, lies far
		/// above the low bits, so it cannot collide with them.
		/// </summary>
		None          = 0,
		Commit        = 1,
		Exit          = 2,
		WhenActivated = 4,
		Always        = 0x10000000
	}

	/// <summary>
	/// Direction of a color gradient
	/// </summary>
	public enum GradientType {
		Horizontal,
		Vertical,
		Radial
	}

	/// <summary>
	/// Rotation applied to an image
	/// </summary>
	public enum ImageAngle {
		None,
		RotateCW90,
		Rotate180,
		RotateCCW90
	}

	/// <summary>
	/// When video is shown
	/// </summary>
	public enum VideoActiveMode {
		Always,
		VideoAndSlideShow
	}

	/// <summary>
	/// Buttons shown on a wizard page
	/// </summary>
	[FlagsAttribute]
	public enum WizardButton {
		/// <summary>
		/// Buttons are bits, e.g. Back | Next = 3. None being 0 means no buttons.
		/// </summary>
		None           = 0,
		Back           = 1,
		Next           = 2,
		Finish         = 4,
		DisabledFinish = 8,
		DefaultForPage = 16,
		Unknown        = 32
	}

	/// <summary>
	/// Current state of a wizard
	/// </summary>
	public enum WizardState {
		/// <summary>
		/// Running is 0, so a WizardState that was never assigned reads as still running.
		/// </summary>
		Running,
		Finished,
		Canceled
	}
}
