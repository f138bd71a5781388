using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Lidgren.Network;

namespace MIRELIX
{
    /// <summary>
    /// One unit on the map. It owns its overlays and quads, applies buffered damage, and pushes
    /// neighbouring squads apart. Subclasses create the Movement and Combat components.
    /// </summary>
    public class Squad
    {
        /**
         * This constant describes how much players are ment to disperse from
         * eachother when they try to bundle too hard on eachother..
         */
        public const float SQUADSEPARATIONDISTANCE = 10f;
        /// <summary>
        /// Squads on different combat sides are kept twice as far apart as squads on the same side.
        /// </summary>
        public const float SQUADHOSTILESEPARATIONDISTANCE = 20f;

        public float VisibilityRange;

        public static float FlagWidth;
        public static float FlagHeight;

        /// <summary>
        /// MEMBER ATTRIBUTES THAT SHOULD NOT BE SERIALIZED
        /// </summary>
        private bool visible = true;
        /// <summary>
        /// The setter dereferences all five display elements, so it must not run before Init has
        /// created them. It only touches them when the value actually changes.
        /// </summary>
        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                if (visible != value)
                {
                    if (value)
                    {
                        SquadMinimapSymbol.Visible = true;
                        SquadBody.Visible = true;
                        FlagShadow.Visible = true;
                        Description.Visible = true;
                        SquadFlag.Visible = true;
                    }
                    else
                    {
                        SquadMinimapSymbol.Visible = false;
                        SquadBody.Visible = false;
                        FlagShadow.Visible = false;
                        Description.Visible = false;
                        SquadFlag.Visible = false;
                    }

                    visible = value;
                }
            }
        }
        public int Suppression = 0;
        public int LastDamageTaken = 0;
        public float Angle = 0f;
        public Vector3 Position;               // denotes where the squad is
        public Vector3 Direction;              // Denotes the direction the squad is running in or is facing

        public int Life = 0;                 // Health information
        public int MaxLife = 0;
        protected int Energy = 0;               // Help information of quantity of other supplies
        protected int MaxEnergy = 0;
        public int GUID = -99;                  // The ID for the squad in the squad list

        public GraphicsQuad SquadBody;          // The graphics that represents the squad
        public GraphicsQuad SquadFlag = null;   // The square flag above the square that tells what type of squad it is
        public GraphicsQuad FlagShadow = null;   // The shadow of the squad flag

        public GraphicsQuad selectednode;       // The node that tells you the square is selected
        public GraphicsQuad fogOfWar;           // The node you need to see

        public OverlayElement SquadMinimapSymbol;
        public OverlayElement healthBar;
        public float healthBarWidth;
        public TextOverlayElement Description;  // The text description that hovers above the square, optional
        public string Name;                         // The name of the squad
        protected string DesignationInfo;           // The information that appears above each sqaud when you mouse over it

        public int CombatSide = 0;                    // Friend foe or ally, might want a int to say whos who and for what, and eventually team
        public int Allegiance = 0;                    // Which type of ally/enemy

        public SquadGenres SquadGenre;              // Describes the role of the squad, like Infantry or Defense Base
        public SquadTypes SquadType;                // This is more specific information about what squad this is
        protected float DescriptionOffsetX = 0;     // The text descriptions position offset

        //Components
        public Vector3 Push = Vector3.Zero;

        public MovementComponent Movement = null;
        public CombatComponent Combat = null;
        public ShieldComponent Shield = null;
        public ComputerAIComponent ComputerAI = null;

        //EXPERIMENTAL
        public char CurrentMapTile;                 //This allows the squads to adjust their movement based on what tile they are on/entering


        /// <summary>
        /// Pushes this squad and the squads around it apart when they get too close
        /// </summary>
        public void CheckSeparationDistance()
        {
            foreach (Squad squad in World.Instance.SquadList)
            {
                if (squad == this)
                {
                    continue;
                }

                float separationdistance = SQUADSEPARATIONDISTANCE;
                if (squad.CombatSide != CombatSide) separationdistance = SQUADHOSTILESEPARATIONDISTANCE;

                if (Cleanbox.InRange(Position, squad.Position, separationdistance))
                {
                    Vector3 direction = squad.Position - Position;
                    // Squads on the same point are pushed apart along a random direction.
                    if (direction == Vector3.Zero) direction = Vector3.Normalize(Cleanbox.RandomOffset2D(1f));
                    // Dividing by the squared length leaves a vector of length 1/distance, so
                    // closer squads push harder. Example: 5 units apart gives the other squad a
                    // push of 0.2, while this squad gets ten times that in the opposite direction.
                    direction /= direction.LengthSquared();

                    squad.Push += direction;
                    Push -= direction * SQUADSEPARATIONDISTANCE;
                }
            }
        }

        public virtual void Init(int genre, Vector3 position, int combatside, int allegiance)
        {
            Position = position;

            CombatSide = combatside;
            Allegiance = allegiance;


            /// SETUP THE SQUAD BODY
            UnitBlueprint unitblueprint = UnitBlueprintListing.Instance.GetBlueprint(SquadType);
            // SquadType must already be set by the subclass, because the blueprint is looked up
            // from it.
            Life = MaxLife = unitblueprint.MaxLife;

            /// CREATE THE DESCRIPTION
            Color textcolor;
            if (combatside == Global.ENEMY)
            {
                textcolor = new Color(0.15f, 0.01f, 0.01f);
            }
            else
            {
                textcolor = new Color(0.01f, 0.01f, 0.15f);
            }

            // Name is read here, so subclasses assign it before calling this Init.
            Description = Tanarec.Instance.CreateTextAreaOverlay(Name,
                textcolor, 0, 0);
            Description.Scale = 0.5f;
            DescriptionOffsetX = Description.Area.X/2.0f;

            CurrentMapTile = ' ';

            int flagtype = unitblueprint.FlagType;
            SquadFlag = World.Instance.CreateFlag(SquadGenre, CombatSide, flagtype);
            SquadFlag.Position = Position;

            SquadMinimapSymbol = World.Instance.CreateMinimapSymbol(CombatSide);

            SquadBody = World.Instance.CreateSquadBody(SquadGenre, CombatSide, Life);
            SquadBody.Position = Position;

            fogOfWar = Tanarec.Instance.CreateGraphicsQuad("FOWUnit");
            // Picks one of eight fog frames at random. The Min keeps the index at 7 if RandomNo
            // returns 1, because frame 8 would fall past the strip. Example: frame 3 maps to u
            // from 0.375 to 0.5.
            int fowframe = (int)(Cleanbox.RandomNo() * 8f);
            fowframe = Math.Min(fowframe, 7);
            fogOfWar.SetUV(new Vector4(fowframe / 8f, 0.0f, (fowframe + 1f) / 8.0f, 1.0f));
            fogOfWar.Position = Position;        

            UpdateUnitHealthOnSquadBody();

            ///Selected Flag
            selectednode = Tanarec.Instance.CreateGraphicsQuad("SquadSelected");
            selectednode.Visible = false;

            FlagShadow = World.Instance.CreateFlagShadow(SquadGenre, CombatSide, flagtype);
            FlagShadow.Position = Position + Vector3.UnitX * 7 - Vector3.UnitZ * 6;

            /// Visibility
            VisibilityRange = unitblueprint.VisibilityRange;
            // Enemy squads other than bases start hidden. Only the player's own squads carry a
            // fog-of-war cutout, sized 1.3 times their visibility range.
            if (CombatSide == Global.ENEMY && SquadGenre != SquadGenres.SQUAD_Base)
            {
                // Runs only after every element the setter touches has been created above.
                Visible = false;
            }
            if (CombatSide == Global.FRIEND)
            {
                fogOfWar.Visible = true;
                fogOfWar.quad.HalfHeight = VisibilityRange * 1.3f;
                fogOfWar.quad.HalfWidth = VisibilityRange * 1.3f;
            }
            else
            {
                fogOfWar.Visible = false;
            }
        }

        private const float UnitHealthUVOffset = 0.1428f;
        private float LastScaledUnitHealth = 0;

        private void UpdateUnitHealthOnSquadBody()
        {
            // Maps Life onto one of seven equal columns of the body texture, each 1/7 wide to
            // match UnitHealthUVOffset. Example: Life 450 gives floor(2.25)+1 = 3, so u = 3/7.
            // Life 1000 gives 6/7. Anything above 1000 is clamped to 6/7.
            float scaledunithealth = ((float)Math.Floor((Life/1000f)*5f) + 1)/7f;
            if (Life > 1000)
            {
                scaledunithealth = 6 / 7f;
            }

            // The UV is only rewritten when the column changes. Because the cached value starts at
            // 0, the first call sets it whenever the result is non-zero.
            if (LastScaledUnitHealth != scaledunithealth)
            {
                LastScaledUnitHealth = scaledunithealth;
                SquadBody.SetUV(new Vector4(scaledunithealth, 1, scaledunithealth + UnitHealthUVOffset, 0));
            }
        }

        /**
         * This function can be called seperately from update() in the squad
         * This allows balance/priority in the execution of updated graphical attributes
         */
        public virtual void GraphicalUpdate()
        {
            for (int player = 0; player < Global.PlayerControllerCount; player++)
            {
                Description.SetScreenPositionsFromWorldPixelOffsets(Position, DescriptionOffsetX, Squad.SQUADHOSTILESEPARATIONDISTANCE);
            }
            selectednode.Position = Position;
            FlagShadow.Position = Position + Vector3.UnitX * 5 - Vector3.UnitZ * 5;
        }

        /**
         * Calls each of the update functions in the squad
         */
        public virtual void Update()
        {
            if (Suppression > 0) Suppression--;

            // Damage is applied only every fifth update. Until then, LastDamageTaken holds the
            // largest single hit received in the meantime.
            if (Tanarec.Instance.UpdateCount % 5 == 0)
            {
                Life -= LastDamageTaken;
                LastDamageTaken = 0;
                UpdateUnitHealthOnSquadBody();
            }

            /// Update the minimap position
            Vector2 minimappos = World.Instance.Map.WorldToMinimap(Position);
            SquadMinimapSymbol.SetScreenPosition(minimappos.X, minimappos.Y);

            //Update the symbols in 3D space
            SquadBody.Position = Position;
            SquadFlag.Position = Position;
            fogOfWar.Position = Position;
        }

        /// <summary>
        /// Destroys all object data and deregisters everything
        /// </summary>
        public virtual void Terminate()
        {
            // The explosion size is 0.1 to 0.13, or 0.1 larger for a base.
            float variance = (Cleanbox.RandomNo() * 0.03f) + 0.1f;
            if (SquadType == SquadTypes.SQUAD_Base)
            {
                variance += 0.1f;
            }
            ExplosionManager.Instance.CreateExplosion(1, Position, variance);

            Tanarec.Instance.DestroyOverlay(Description);
            Tanarec.Instance.DestroyOverlay(SquadMinimapSymbol);

            if (SquadFlag != null) Tanarec.Instance.DestroyGraphicsQuad(SquadFlag);
            if (SquadBody != null) Tanarec.Instance.DestroyGraphicsQuad(SquadBody);
            if (FlagShadow != null) Tanarec.Instance.DestroyGraphicsQuad(FlagShadow);
            if (selectednode != null) Tanarec.Instance.DestroyGraphicsQuad(selectednode);
            if (fogOfWar != null) Tanarec.Instance.DestroyGraphicsQuad(fogOfWar);
        }

        /// <summary>
        /// Show the hp and nrg amounts
        /// Show the suppression and the terrain the squad is on
        /// </summary>
        /// <returns>A string with all the Squad information</returns>
        public virtual string GetDisplayInfo()
        {
            String info = DesignationInfo;

            /// Information about the squad HP and Nrg
            info += "HP: " + Life.ToString() + "/" + MaxLife.ToString() + "\n";
            info += "NRG: " + Energy.ToString() + "/" + MaxEnergy.ToString() + "\n";

            if (Suppression > 0) info += "Suppression: " + Suppression.ToString() + "\n";

            switch (CurrentMapTile)
            {
                case 'W':
                    info += "Crossing water.\n";
                    break;

                case 'G':
                    info += "In trees.\n";
                    break;

                case 'M':
                    info += "Mountainwalk.\n";
                    break;

                case 'D':
                    info += "Deep water.\n";
                    break;

                case 'R':
                    info += "Road.\n";
                    break;

                default:
                    break;
            }

            return info;
        }

        public void TakeDamage(int DamageAmount)
        {
            if (CombatSide == Global.FRIEND)
            {
                // Squads on the friendly side take 20% more, truncated toward zero. Example: 7
                // becomes 8.
                DamageAmount = (int)(DamageAmount * 1.2f);
            }

            // Only the largest hit since the last application is kept, so smaller hits in the same
            // five-update window are absorbed.
            if (LastDamageTaken < DamageAmount)
            {
                LastDamageTaken = DamageAmount;
            }
        }

        /// STATIC

        public static int usedsquadnames = 0;
    }
}
