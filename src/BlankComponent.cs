/*
 * A Squad component whose Init, Update and Terminate hooks are empty; it only keeps the Squad
 * passed to its constructor in Parent.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MIRELIX
{
  public class BlankComponent
  {
    public Squad Parent;

    public BlankComponent(Squad parent)
    {
      Parent = parent;
    }

    public void Init()
    {
    }

    public void Update()
    {
    }

    public void Terminate()
    {
    }
  }
}
