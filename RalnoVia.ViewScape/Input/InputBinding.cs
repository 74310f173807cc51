using System;
using System.Windows.Forms;
using RalnoVia.Action;
using RalnoVia.Commands;
using RalnoVia.Serialization;

namespace RalnoVia.ViewScape.Input
{
	/// <summary>
	/// Base class for input bindings (all of which translate to an entry in the
	/// InputBindingContext hash table). To create a binding, create an instance
	/// of KeyBinding, FireflyBinding, etc. and set the Command property.
	/// Then set a KeyBinding or FireflyBinding property to trigger the command.
	/// </summary>
    public abstract class InputBinding
    {
        protected IAction _action;

        public IAction Action
        {
            get { return _action; }
            set { _action = value; }
        }

        public Command Command
        {
            get 
            {
                ExecuteCommand cmd = _action as ExecuteCommand;
                if (cmd != null)
                {
                    return cmd.Command;
                }
                // Cannot yet get a command from a different kind of Action.
                return null;
            }
            set 
            {
                if (value != null)
                {
                    _action = new ExecuteCommand(value);
                }
                else
                {
                    _action = null;
                }
            }
        }
    }

	/// <summary>
	/// Input binding from a keypress.
	/// </summary>
	public class KeyBinding : InputBinding
	{
		private System.Windows.Forms.Keys _keys;

		public KeyBinding()
		{
			this._keys = (Keys)0;
		}

		public KeyBinding(Keys keys)
		{
			this._keys = keys;
		}

		public override bool Equals(object obj)
		{
			if (Object.ReferenceEquals(obj, this))
			{
				return true;
			}

			KeyBinding inputEvent = obj as KeyBinding;
			if (inputEvent == null)
			{
				return false;
			}

			return _keys == inputEvent._keys;
		}

		public override int GetHashCode()
		{
			return (int)_keys;
		}

		public Keys Keys
		{
			get { return _keys; }
			set { _keys = value; }
		}

		public Keys Key
		{
			get { return _keys & (Keys) 0xffff; }
			set { _keys = (Keys) ((int) value & 0xffff | (int) _keys & unchecked ((int) 0xffff0000)); }
		}

		public char Char
		{
			set 
			{
				ushort vkKeyScanValue = InputManager.VkKeyScan(value);
				if (vkKeyScanValue != 0xffff)
				{
					Keys key = (Keys) (vkKeyScanValue & 0xff);
					if ((vkKeyScanValue & 0x100) != 0) key |= Keys.Shift;
					if ((vkKeyScanValue & 0x200) != 0) key |= Keys.Control;
					if ((vkKeyScanValue & 0x400) != 0) key |= Keys.Alt;
					this.Keys = key;
				}
			}
		}

		public bool Alt
		{
			get 
			{ 
				if ((_keys & Keys.Alt) > 0)
				{
					return true;
				}
				return false;
			}
			set 
			{
				if (value == true)
				{
					_keys |= Keys.Alt; 
				}
				else
				{
					_keys &= ~Keys.Alt; 
				}
			}
		}

		public bool Shift
		{
			get 
			{ 
				if ((_keys & Keys.Shift) > 0)
				{
					return true;
				}
				return false;
			}
			set 
			{
				if (value == true)
				{
					_keys |= Keys.Shift; 
				}
				else
				{
					_keys &= ~Keys.Shift; 
				}
			}
		}

		public bool Ctrl
		{
			get 
			{ 
				if ((_keys & Keys.Control) > 0)
				{
					return true;
				}
				return false;
			}
			set 
			{
				if (value == true)
				{
					_keys |= Keys.Control; 
				}
				else
				{
					_keys &= ~Keys.Control; 
				}
			}
		}
	}
}
