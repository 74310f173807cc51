 
/*
 * A TextListItem for Selector whose constructors apply skin defaults only when the instance is
 * exactly a SelectorItem.
 */
namespace RalnoVia.ViewScape.Widgets
{
	public class SelectorItem : TextListItem
	{
		public SelectorItem()
		{
			AddCommonElements();
		}
		public SelectorItem(string name,string valueIn) : base (name,valueIn)
		{
			AddCommonElements();
		}
		private void AddCommonElements()
		{
			if(this.GetType() == typeof(SelectorItem))
			{
				ApplyDefaults();
			}
		}
	}
}
