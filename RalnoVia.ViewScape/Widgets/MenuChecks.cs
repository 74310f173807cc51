/*
 * Maps a CheckType to pass or fail: None always passes, two values ask helper classes whether
 * something is installed, and any other value fails.
 */
using RalnoVia.Apps;

using RalnoVia.Menus;
using RalnoVia.ViewScape;
using RalnoVia.ViewScape.Widgets;

using RalnoVia.Action;

using Microsoft.DirectX;

using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.DirectSound;

namespace RalnoVia.ViewScape.Widgets
{
  public class MenuChecks
  {
    public static bool PassesCheck(CheckType type)
    {
      switch (type)
      {
        case CheckType.None:
          return true;
        case CheckType.IsBTVInstalled:
          return BeyondTV.HasBeyondTV();
        case CheckType.IsQuickDVDInstalled:
          return QuickDVD.HasQuickDVD();
        default:
          return false;
      }
    }
  }
}
