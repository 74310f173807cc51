using System;
using System.Collections;
using RalnoVia.Serialization;

namespace RalnoVia.ViewScape.Input
{
    /// <summary>
    /// A table that lives inside an InputBindings table containing
    /// InputBinding objects.
    /// </summary>
    public class InputBindingContext : Hashtable, IAddChild
    {
        private string _name;
        
        public InputBindingContext()
        {
            this._name = String.Empty;
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (value == null)
                {
                    _name = String.Empty;
                }
                else
                {
                    _name = value;
                }
            }
        }

        #region IAddChild Members

        public void AddChild(object child)
        {
            if (child is InputBinding)
            {
                this[child] = child;
            }
        }

        public void AddText(string text)
        {
        }

        #endregion
    }
}
