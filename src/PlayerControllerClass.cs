using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace MIRELIX
{
	/// <summary>
	/// Running totals for one side in the current battle; the results screen scores them.
	/// </summary>
	public class PlayerStatistics
	{
		public int UnitsBuilt = 0;
		public int UnitsLost = 0;
		public int BasesBuilt = 0;
		public int BasesLost = 0;
	}

	/// <summary>
	/// Statistics of the battle as a whole.
	/// </summary>
	public class GameStatistics
	{
		/// <summary>
		/// When the current battle began; the results screen shows the time since.
		/// </summary>
		public static DateTime StartGameTime;
	}

	/// <summary>
	/// One player's seat, indexed by combat side in Global.PlayerController. Only the
	/// mouse-using player's controller receives the battle's key presses.
	/// </summary>
	public class PlayerControllerClass
	{
		public PlayerStatistics PlayerStatistics;

		/// <summary>
		/// One time initialisation, when the engine starts.
		/// </summary>
		public void Init()
		{
			PlayerStatistics = new PlayerStatistics();
		}

		/// <summary>
		/// A new battle begins: the statistics and the battle clock start again.
		/// </summary>
		public void GameInit()
		{
			PlayerStatistics = new PlayerStatistics();
			GameStatistics.StartGameTime = DateTime.Now;
		}

		/// <summary>
		/// Called once a frame by Tanarec, in menus as well as in battle.
		/// </summary>
		public void FastUpdate(GameTime gameTime)
		{
		}

		/// <summary>
		/// Called on each fixed battle step.
		/// </summary>
		public void GameUpdate()
		{
		}

		/// <summary>
		/// Called once a frame during a battle, after the game logic.
		/// </summary>
		public void GraphicsUpdate()
		{
		}

		public void KeyPressed(Keys key)
		{
		}

		/// <summary>
		/// F1 hosts a network game and F2 joins one running on this machine.
		/// </summary>
		public void KeyReleased(Keys key)
		{
			if (key == Keys.F1)
			{
				Tanarec.Instance.NetworkCreate();
			}
			else if (key == Keys.F2)
			{
				Tanarec.Instance.NetworkJoin();
			}
		}

		/// <summary>
		/// The battle ends: so does any network session it held.
		/// </summary>
		public void GameTerminate()
		{
			Tanarec.Instance.NetworkEnd();
		}
	}
}
