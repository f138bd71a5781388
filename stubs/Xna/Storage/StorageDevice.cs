// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Storage: the game only names the namespace in a `using`, so it holds
// just the StorageDevice type (no storage is offered).
namespace Microsoft.Xna.Framework.Storage
{
	public sealed class StorageDevice
	{
		StorageDevice() { }
	}
}
