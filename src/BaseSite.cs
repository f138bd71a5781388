/*
 * Places a base site: Init creates a map marker quad and a minimap symbol at Position, and
 * Terminate destroys both of them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace MIRELIX
{
  public class BaseSite
  {
    public Vector3 Position;
    public Base OccupyingBase = null;

    GraphicsQuad Marker;
    OverlayElement MinimapSymbol;

    /// <summary>
    /// Set Position before calling, since the marker and the minimap symbol are placed from it here
    /// and nowhere else.
    /// </summary>
    public void Init()
    {
      Marker = Tanarec.Instance.CreateGraphicsQuad("BaseSite");
      MinimapSymbol = World.Instance.CreateMinimapSymbol(-99);

      Marker.Position = Position;
      Vector2 minimapPos = World.Instance.Map.WorldToMinimap(Position);
      MinimapSymbol.SetScreenPosition(minimapPos.X, minimapPos.Y);
    }

    public void Terminate()
    {
      Tanarec.Instance.DestroyGraphicsQuad(Marker);
      Tanarec.Instance.DestroyOverlay(MinimapSymbol);
    }
  }
}
