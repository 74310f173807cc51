namespace RalnoVia.ViewScape
{
	/// <summary>Represents the method that handles a cursor change.
	/// </summary> 
	public delegate void SetCursorEventHandler(object sender, SetCursorEventArgs gea);
}
