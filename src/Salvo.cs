/*
 * Base for a group of shots fired from a Source squad at a Target squad; its lifecycle methods do
 * nothing, and RemovalOkay returns true unless a subclass overrides them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MIRELIX
{
  public class Salvo
  {
    public virtual void Init()
    {
    }

    public virtual void Update()
    {
    }

    public virtual void Terminate()
    {
    }
    public virtual bool RemovalOkay()
    {
      return true;
    }
		
    public int NumberOfShots = 0;
    public Squad Source = null;
    public Squad Target = null;
  }
}
