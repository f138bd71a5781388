/*
 * Plain data holders for a billboard's position, direction and colour, plus an empty set type.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MIRELIX
{
	public class Billboard
	{
		public Vector3 Position;
		public Vector3 Direction;
		public Vector3 Color;
		public Billboard()
		{

		}
	}

	public class BillboardSet
	{
		public BillboardSet()
		{

		}
	}
}
