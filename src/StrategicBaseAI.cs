/*
 * Drives a computer-side base: once ActualBase is set, each Update on a friendly base counts down
 * a timer and, when it expires, spawns a light pusher squad near Position and sends it toward a
 * random base. Init must run first to seed the countdown.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MIRELIX;

namespace MIRELIX
{
    public class StrategicBaseAI
    {
        public Vector3 Position;
        public Base ActualBase;
        public List<Squad> EnemySquadList = new List<Squad>();
        public List<Squad> FriendlySquadList = new List<Squad>();

        public int BuildCountdown = 0;

        public void Init()
        {
            // The random value is cast to int before it is multiplied by 5000.
            BuildCountdown = ((int)Cleanbox.RandomNo() * 5000 + 10000);
        }

        public void Update()
        {
            Squad newsquad;
            if(ActualBase.CombatSide == Global.FRIEND)
            {
                BuildCountdown--;
                if (BuildCountdown < 0)
                {
                    BuildCountdown = (int)Cleanbox.RandomNo() * 5000 + 10000;
                    newsquad = World.Instance.CreateSquad((int)SquadTypes.SQUAD_LightPusher, (int)SquadGenres.SQUAD_Pusher, Position + Cleanbox.RandomOffset2D(3f),
                        ActualBase.CombatSide, ActualBase.Allegiance);
                    // The new squad gets its life fixed at 500, and it is sent to a random base.
                    newsquad.Life = newsquad.MaxLife = 500;
                    newsquad.ComputerAI.GoToRandomBase();
                }
            }
        }

        public void Terminate()
        {
        }
    }
}
