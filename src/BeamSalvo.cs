/*
 * A salvo whose setup, per-frame update and teardown all do nothing.
 */
using Microsoft.Xna.Framework;

namespace MIRELIX
{
	public class BeamSalvo : Salvo
	{
		public BeamSalvo()
		{
		}

		public override void Init()
		{
		}

		public override void Update()
		{
		}

		public override void Terminate()
		{
		}
	}
}
