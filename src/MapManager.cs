/*
 * Owns the map: the floor quad, the minimap overlay, a camera marker drawn on the minimap, and a
 * character grid of terrain read from a text file. Init loads all of these, Update keeps the
 * camera marker centred on the camera, and Terminate destroys the three visuals. World positions
 * are mapped to minimap screen fractions and to grid tiles by scaling X and Z over the world
 * rectangle that starts at ActualMapPosition and has size ActualMapSize. TestRay samples that grid
 * together with the enemy player's pathfinder nodes to decide whether a line is open.
 */
using System.IO;

using VELDATIX.Cartography;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MIRELIX
{
	public class MapManager
	{
		GraphicsQuad MapFloor;
		OverlayElement Minimap;
		public OverlayElement CameraOverlay;

		/// <summary>
		/// The world rectangle spans X from -390 to 390 and Z from -300 to 300.
		/// </summary>
		public Vector2 ActualMapPosition = new Vector2(-390,-300);
		public Vector2 ActualMapSize = new Vector2(780,600);


		/// <summary>
		/// Minimap placement and size, given as fractions of the screen.
		/// </summary>
		public Vector2 MiniMapSize = new Vector2(0.24901547f, 0.28129396f);
		public Vector2 MiniMapPosition = new Vector2(0.7295359f, 0.6445382f);


		/// <summary>
		/// Indexed as [column, row]; the width comes from the first line of the file and the height
		/// from the number of lines.
		/// </summary>
		char[,] PassableMap;
		int PassableMapWidth;
		int PassableMapHeight;
		Vector2 PassableMapSize = new Vector2(100,100);

		public MapManager ()
		{

		}

		public void Init()
		{
      float ActualMapScale = SettingsReader.Instance.GetFloatValue("MapScale");
 
			MapFloor = Tanarec.Instance.CreateGraphicsQuad("MapFloor");

			Minimap = Tanarec.Instance.CreateOverlay("UI/InGame/InkPotMiniMap", MiniMapPosition.X, MiniMapPosition.Y, MiniMapSize.X, MiniMapSize.Y, 7, SpriteBlendMode.AlphaBlend, false);

			// Characters past the first line's width are ignored, and the array limits both
			// dimensions to 600.
			PassableMap = new char[600,600];
			using StreamReader mapFile = new StreamReader("Content/Maps/PassableMap.txt");
			string line;
			while((line = mapFile.ReadLine()) != null)
			{
				if(PassableMapWidth == 0)
					PassableMapWidth = line.Length;
				for(int i = 0; PassableMapWidth > i; i++)
				{
					PassableMap[i,PassableMapHeight] = line[i];
				}
				PassableMapHeight++;
			}

			CameraOverlay = Tanarec.Instance.CreateOverlay("UI/Ingame/Camera", 0.1f, 0.1f, 0.05f, 0.05f, 9, SpriteBlendMode.AlphaBlend, false);
			CameraOverlay.X = -100;
			// The marker grows with the camera's distance along negative Y: a camera at Y -500
			// gives 0.05 + 0.001 = 0.051.
			CameraOverlay.Width = -Tanarec.Instance.CameraMatrix.Position.Y / 10000 + 0.001f;
			CameraOverlay.Height = -Tanarec.Instance.CameraMatrix.Position.Y / 10000 + 0.001f;
		}

		public void Update()
		{
			// The camera position is negated before mapping, and the marker is shifted back by
			// half its size so that its centre lands on that point.
			Vector2 camOverlayPos = World.Instance.Map.WorldToMinimap(-Tanarec.Instance.CameraMatrix.Position);
			CameraOverlay.X = camOverlayPos.X - CameraOverlay.Width / 2;
			CameraOverlay.Y = camOverlayPos.Y - CameraOverlay.Height / 2;
		}

		public void Terminate()
		{
			Tanarec.Instance.DestroyGraphicsQuad(MapFloor);
			Tanarec.Instance.DestroyOverlay(Minimap);
			Tanarec.Instance.DestroyOverlay(CameraOverlay);
		}

		public Vector2 WorldToMinimap(Vector3 pos)
		{
			Vector2 MapPos = Vector2.Zero;
			// Example: world X 0 gives (0 + 390) / 780 = 0.5, which times 0.249 plus 0.7295 is
			// about 0.854.
			MapPos.X = ((pos.X - ActualMapPosition.X) / ActualMapSize.X) * MiniMapSize.X;
			MapPos.Y = ((pos.Z - ActualMapPosition.Y) / ActualMapSize.Y) * MiniMapSize.Y;
			
			return MapPos + MiniMapPosition;
		}

		public Vector3 MinimapToWorld(Vector2 pos)
		{
			Vector3 MapPos = Vector3.Zero;
			// Each axis runs opposite to WorldToMinimap: a minimap X equal to MiniMapPosition.X
			// gives world X 780 - 390 = 390, and the right edge of the minimap gives -390.
			MapPos.X = ActualMapSize.X - ((pos.X - MiniMapPosition.X) / MiniMapSize.X) * ActualMapSize.X;
			MapPos.Z = ActualMapSize.Y - ((pos.Y - MiniMapPosition.Y) / MiniMapSize.Y) * ActualMapSize.Y;
			return MapPos + new Vector3(ActualMapPosition.X, 0, ActualMapPosition.Y);
		}

		public char GetMapTile(Vector3 pos)
		{
			Vector2 TilePos = Vector2.Zero;
			TilePos.X = ((pos.X - ActualMapPosition.X) / ActualMapSize.X) * PassableMapWidth;
			TilePos.Y = ((pos.Z - ActualMapPosition.Y) / ActualMapSize.Y) * PassableMapHeight;
			
			// Positions that fall outside the grid return a space character.
			if(Cleanbox.Within(TilePos, Vector2.Zero, new Vector2(PassableMapWidth, PassableMapHeight)))
			{
				return PassableMap[(int)TilePos.X, (int)TilePos.Y];
			}
			else
				return ' ';
		}
		
		public bool TestRay(Vector3 start, Vector3 end)
		{
			Vector3 dirV = end - start;
			// A segment of 5 units or less is not sampled at all and passes; a segment of length
			// 12 is sampled at 5 and 10.
			float dirL = dirV.Length();
			Vector3 step = dirV * (5f/dirL);
			
			// curPos advances before each test, so the samples lie every 5 units from start, short
			// of end.
			Vector3 curPos = start;
			
			for(float i = 5; i<dirL; i+=5)
			{
				curPos += step;
				char terrain = GetMapTile(curPos);
				// Tiles 'D' and 'M' block the ray, and so does a sample that has no pathfinder
				// node or an impassable one.
				if(terrain == 'D' || terrain == 'M')
				{
					return false;
				}
				Node node = World.Instance.enemyplayer.WorldToPathfinderTile(curPos);
				if(node == null) return false;
				if(!node.Passable) return false;
			}
			return true;
		}
		
		public bool MinimapClick(Vector2 mousepos)
		{
			// Only clicks inside the minimap rectangle move the camera; the camera keeps its
			// height and takes the mapped X and Z.
			if(Cleanbox.Within(mousepos, World.Instance.Map.MiniMapPosition, World.Instance.Map.MiniMapPosition + World.Instance.Map.MiniMapSize))
			{
				Vector3 newPosition = World.Instance.Map.MinimapToWorld(mousepos);
				Tanarec.Instance.CameraMatrix.Position = new Vector3(newPosition.X, Tanarec.Instance.CameraMatrix.Position.Y, newPosition.Z);
				return true;
			}
			return false;
		}
	}
}
