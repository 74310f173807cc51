using System.Collections;
using RalnoVia.Serialization;

namespace RalnoVia.ViewScape.Input
{
	/// <summary>
	/// Container for InputBindingContext objects.
	/// </summary>
	public class InputBindings : Hashtable, IAddChild
	{
		public InputBindings()
		{
		}

		#region IAddChild Members

		public void AddChild(object child)
		{
			if (child is InputBindingContext)
			{
				InputBindingContext context = (InputBindingContext) child;
				this[context.Name] = context;
			}
		}

		public void AddText(string text)
		{
		}

		#endregion
	}
}
