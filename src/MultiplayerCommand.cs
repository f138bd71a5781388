/*
 * A command class with an empty constructor, and a class whose four private static squad methods
 * (create, destroy, set path, set stats) have empty bodies.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MIRELIX
{
	public class MultiplayerCommand
	{
		public MultiplayerCommand()
		{
			
		}
	}

	public class MultiplayerInterface
	{
		static void CreateSquad(int squadid, int type, Vector3 position)
		{
		}

		static void DestroySquad(int squadid)
		{
		
		}

		static void SetSquadPath(int squadid, Queue<Vector3> waypoints)
		{
		}

		static void SetSquadStats(Vector3 position, float direction, int hp)
		{
		}
	}
}
