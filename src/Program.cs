namespace MIRELIX
{
	/// <summary>
	/// The main class.
	/// </summary>
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main(string[] args)
		{
			// Disposal runs after Run returns, even if Run throws.
			using (EVTARO_Game game = new EVTARO_Game())
			{
				game.Run();
			}
		}
	}
}
