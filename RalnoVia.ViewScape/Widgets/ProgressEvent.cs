using Direct3D=Microsoft.DirectX.Direct3D;
namespace RalnoVia.ViewScape.Widgets {
  /// <summary> Called frequently by components which are working in the background that 
  /// may take a fairly long amount of time to complete.
  /// </summary>
  public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);
}
