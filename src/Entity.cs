namespace MIRELIX
{
	/// <summary>
	/// Generic base class for entities
	/// </summary>
	public class Entity
	{
		/// <summary>
		/// The base class holds no state, so construction does nothing.
		/// </summary>
		public Entity()
		{

		}
	}
}
