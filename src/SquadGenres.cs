/*
 * A squad genre list and a squad type list that splits pushers into light and heavy, each ending
 * in Count.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MIRELIX
{
    public enum SquadGenres
    {
        SQUAD_Pusher,
        SQUAD_Skirmisher,
        SQUAD_Slammer,
        SQUAD_Artillery,
        SQUAD_Base,
        SQUAD_Builder,
        SQUAD_Caravan,
        SQUAD_Wagon,
        /// <summary>
        /// Count is 8 here, the number of genres above it.
        /// </summary>
        Count
    }

    public enum SquadTypes
    {
        SQUAD_LightPusher,
        SQUAD_HeavyPusher,
        SQUAD_Skirmisher,
        SQUAD_Slammer,
        SQUAD_Artillery,
        SQUAD_Base,
        SQUAD_Builder,
        SQUAD_Caravan,
        SQUAD_Wagon,
        /// <summary>
        /// Count is 9 here, one more than the genres because of the pusher split.
        /// </summary>
        Count
    }
}
