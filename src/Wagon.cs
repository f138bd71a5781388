using System;
using Microsoft.Xna.Framework;

namespace MIRELIX
{
    /// <summary>
    /// Carries supply to a fort, or builds a new fort at a free base site.
    /// </summary>
    public class Wagon : Squad
    {
        /// <summary>
        /// A wagon this close to its DestinationBase hands over its supply.
        /// </summary>
        public const float DELIVERYDISTANCE = 5f;

        public int Supply = 0;
        /// <summary>
        /// The fort the wagon heads for; null while it has none.
        /// </summary>
        public Squad DestinationBase = null;
        /// <summary>
        /// Both are 0 while idle. While a fort is under way Construction runs from 1 up to
        /// ConstructionRequired.
        /// </summary>
        public int Construction = 0;
        public int ConstructionRequired = 0;
        private Vector3 ConstructionSite;

        public Wagon()
        {
            SquadGenre = SquadGenres.SQUAD_Wagon;
        }

        public override void Init(int genre, Vector3 position, int combatside, int allegiance)
        {
            Squad.usedsquadnames %= World.Instance.SquadNames.Count;
            Name = (string)World.Instance.SquadNames[Squad.usedsquadnames++];
            Direction = Vector3.UnitZ;

            base.Init(genre, position, combatside, allegiance);

            DesignationInfo = Name.ToUpper() + ": ";
            DesignationInfo += "Wagon\n";

            Movement = new MovementComponent(this);
            Movement.Init();
        }

        public override void Update()
        {
            if (DestinationBase != null)
            {
                // A fort destroyed on the way is forgotten, and the wagon stops where it is headed.
                if (DestinationBase.Life <= 0)
                {
                    DestinationBase = null;
                }
                else
                {
                    Movement.Destination = DestinationBase.Position;
                    if (Cleanbox.InRange(Position, DestinationBase.Position, DELIVERYDISTANCE))
                    {
                        // The fort takes the supply and removes the wagon, unless it would
                        // overflow; then the wagon waits beside it for new orders.
                        ((Base)DestinationBase).GetResourceSilos().ReceiveCaravan(this);
                        DestinationBase = null;
                    }
                }
            }

            if (Construction > 0)
            {
                // One point every 10 updates, so the Stockade's BuildTime of 100 takes 1000.
                if (Construction < ConstructionRequired && Tanarec.Instance.UpdateCount % 10 == 0)
                {
                    Construction++;
                }
                if (Construction >= ConstructionRequired)
                {
                    Construction = 0;
                    ConstructionRequired = 0;
                    // A site taken by a fort in the meantime is left as it is, and the wagon stays.
                    BaseSite site = World.Instance.BaseSiteList.Find(b => b.Position == ConstructionSite);
                    if (site == null || site.OccupyingBase == null)
                    {
                        World.Instance.CreateSquad((int)SquadTypes.SQUAD_Base, (int)SquadGenres.SQUAD_Base, ConstructionSite, CombatSide, Allegiance);
                        World.Instance.RemovalSquadList.Add(this);
                    }
                }
            }

            Movement.Update();
            base.Update();
        }

        public override void Terminate()
        {
            Movement.Terminate();
            base.Terminate();
        }

        /// <summary>
        /// Starts a fort at the given base site. It takes the base blueprint's BuildTime in points.
        /// </summary>
        public void Construct(Vector3 site)
        {
            ConstructionSite = site;
            ConstructionRequired = UnitBlueprintListing.Instance.GetBlueprint(SquadTypes.SQUAD_Base).BuildTime;
            Construction = 1;
        }

        public void CancelConstruct()
        {
            Construction = 0;
            ConstructionRequired = 0;
        }

        public override string GetDisplayInfo()
        {
            string info = base.GetDisplayInfo();
            info += "Supply: " + Supply.ToString() + "\n";
            if (Construction > 0)
            {
                info += "Building fort: " + Construction.ToString() + "/" + ConstructionRequired.ToString() + "\n";
            }
            return info;
        }
    }
}
