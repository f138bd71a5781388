// Stand-in for XNA 3.1's Microsoft.Xna.Framework.GamerServices: Xbox LIVE is not rebuilt. GamerServicesComponent is
// a plain GameComponent; GamerServicesNotAvailableException is what the Net stand-in throws.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
	public class GamerServicesComponent : GameComponent
	{
		public GamerServicesComponent(Game game) : base(game) { }
	}

	public class GamerServicesNotAvailableException : Exception
	{
		public GamerServicesNotAvailableException() : base("Gamer services are not available.") { }
		public GamerServicesNotAvailableException(string message) : base(message) { }
	}
}
