using System;
using RalnoVia.Serialization;
using RalnoVia.Util;

namespace RalnoVia.ViewScape.Input
{
	/// <summary>
	/// Input binding from a firefly button.
	/// </summary>
	public class FireflyBinding : InputBinding
	{
		private FireflyButton _button;
		private FireflyButtonState _state;

		public FireflyBinding() : 
            this(FireflyButton.None)
		{
		}

		public FireflyBinding(FireflyButton button) : 
            this(button, FireflyButtonState.ButtonUp)
		{
		}

		public FireflyBinding(FireflyButton button, FireflyButtonState state)
		{
			this._button = button;
			this._state = state;
		}

		public override bool Equals(object obj)
		{
			if (Object.ReferenceEquals(obj, this))
			{
				return true;
			}

			FireflyBinding inputEvent = obj as FireflyBinding;
			if (inputEvent == null || inputEvent._button != this._button)
			{
				return false;
			}

			return ((_state & inputEvent._state) != 0);
		}

		public override int GetHashCode()
		{
			return (int)_button;
		}

		public FireflyButton Button
		{
			get { return _button; }
			set { _button = value; }
		}

		public FireflyButtonState State
		{
			get { return _state; }
			set { _state = value; }
		}
	}
}
