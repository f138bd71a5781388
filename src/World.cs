/*
 * Holds one battle as a singleton: the squads, the salvos, the fort sites, the victory counters
 * and the HUD text. Init sets up the map before placing fort sites, because placement samples map
 * size and tiles. Each Update runs every squad and salvo and queues new and dead ones in side
 * lists. UpdateSquadListings and UpdateSalvoListings apply those queues only after the loops end,
 * so SquadList and SalvoList never change while they are being enumerated. Terminate tears all of
 * this down before the next battle.
 */
namespace MIRELIX
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Graphics;

    public class World
    {
        public List<BaseSite> BaseSiteList = new List<BaseSite>();
        public List<StrategicBaseAI> StrategicBaseList = new List<StrategicBaseAI>();
        public ArrayList SquadNames = new ArrayList();
        public ArrayList BaseNames = new ArrayList();
        /// <summary>
        /// The HUD strings write "/7" directly, so they follow this value only by matching it.
        /// </summary>
        private const int Victory_RequiredBases = 7;
        /// <summary>
        /// Shared by both sides. VictoryCheck adds 10 while a side holds enough forts and 1000 once
        /// a side has no squads. Above 10000 the battle ends. Losing any fort resets it to 0.
        /// </summary>
        private int VictoryTimer = 0;
        /// <summary>
        /// Indexed by combat side; the messages treat index 0 as the player and index 1 as the
        /// computer.
        /// </summary>
        private int[] Victory_BasesBuilt = new int[2];
        public TextOverlayElement BasesLeftToCapture;
        public TextOverlayElement Reinforcements;

        public EnemyPlayer enemyplayer = new EnemyPlayer();

        public CrateSystem cratesystem = new CrateSystem();
        List<GraphicsQuad> cloudList_ = new List<GraphicsQuad>();

        /// <summary>
        /// Texture name is the side colour plus the flag type, so side FRIEND with type 3 gives
        /// "BlueFlag3". Type 7 gets a 15×15 quad and every other type gets 14×14.
        /// </summary>
        public GraphicsQuad CreateFlag(SquadGenres unittype, int combatside, int flagtype)
        {
            if (flagtype != 7)
            {
                if (combatside == Global.FRIEND)
                {
                    return Tanarec.Instance.CreateGraphicsQuad("BlueFlag" + flagtype.ToString(), 14, 14, 10);
                }
                else
                {
                    return Tanarec.Instance.CreateGraphicsQuad("RedFlag" + flagtype.ToString(), 14, 14, 10);
                }
            }
            else
            {
                if (combatside == Global.FRIEND)
                {
                    return Tanarec.Instance.CreateGraphicsQuad("BlueFlag" + flagtype.ToString(), 15, 15, 10);
                }
                else
                {
                    return Tanarec.Instance.CreateGraphicsQuad("RedFlag" + flagtype.ToString(), 15, 15, 10);
                }
            }
        }

        /// <summary>
        /// Type 7 uses a 13×11 shadow quad and every other type uses 14×12.
        /// </summary>
        public GraphicsQuad CreateFlagShadow(SquadGenres unittype, int combatside, int flagtype)
        {
            if (flagtype == 7)
            {
                return Tanarec.Instance.CreateGraphicsQuad("FlagShadow" + flagtype.ToString(), 13, 11, 7);
            }
            else
                return Tanarec.Instance.CreateGraphicsQuad("FlagShadow" + flagtype.ToString(), 14, 12, 7);
        }

        public GraphicsQuad CreateSquadBody(SquadGenres unittype, int combatside, int life)
        {
            if (unittype == SquadGenres.SQUAD_Base)
            {
                return Tanarec.Instance.CreateGraphicsQuad("Base");
            }
            else
            {
                if (combatside == Global.FRIEND)
                {
                    return Tanarec.Instance.CreateGraphicsQuad("SquadBodyBlue");
                }
                else
                {
                    return Tanarec.Instance.CreateGraphicsQuad("SquadBodyRed");
                }
            }
        }

        /// <summary>
        /// Side -99 gets a larger yellow symbol at depth 8; any side other than FRIEND, ENEMY or
        /// -99 returns null.
        /// </summary>
        public OverlayElement CreateMinimapSymbol(int combatside)
        {
            if (combatside == Global.FRIEND)
            {
                return Tanarec.Instance.CreateOverlay("Squads/blue", 0, 0, 0.003f, 0.004f, 9);
            }
            else if (combatside == Global.ENEMY)
            {
                return Tanarec.Instance.CreateOverlay("Squads/red", 0, 0, 0.003f, 0.004f, 9);
            }
            else if (combatside == -99)
            {
                return Tanarec.Instance.CreateOverlay("Squads/yellow", 0, 0, 0.004f, 0.005f, 8);
            }

            return null;
        }

        public int GUIDCounter = 0;
        public List<Squad> SquadList = new List<Squad>();
        /// <summary>
        /// Both slots are created in Init and hold combat sides 0 and 1 only. Squads of any other
        /// side appear only in SquadList.
        /// </summary>
        public List<Squad>[] SquadListByCombatSide = new List<Squad>[2];

        public List<Salvo> SalvoList = new List<Salvo>();

        public void Init()
        {
            SquadListByCombatSide[0] = new List<Squad>();
            SquadListByCombatSide[1] = new List<Squad>();

            VictoryTimer = 0;
            GUIDCounter = 0;
            Victory_BasesBuilt[0] = 0;
            Victory_BasesBuilt[1] = 0;

            // A new Random is made on each call, giving roughly even odds between the two songs.
            System.Random rnd = new System.Random();
            if(rnd.NextDouble() > 0.5)
            {
                SoundManager.Instance.PlaySong("Audio/courage");
            }
            else
            {
                SoundManager.Instance.PlaySong("Audio/undying");
            }

            UnitBlueprintListing.Instance.Init();

            // A fresh map is made for each battle and must exist before InitialiseBaseSites, which
            // reads its size and tiles.
            Map = new MapManager();
            Map.Init();

            Squad.FlagWidth = SettingsReader.Instance.GetFloatValue("FlagWidth");
            Squad.FlagHeight = SettingsReader.Instance.GetFloatValue("FlagHeight");

            SquadNames = SettingsReader.Instance.LoadFromTextFile("Content/Data/SquadNames.txt");
            BaseNames = SettingsReader.Instance.LoadFromTextFile("Content/Data/BaseNames.txt");

            InitialiseBaseSites();
            cratesystem.Init();

            enemyplayer.Init();

            UnitBlueprintListing.Instance.TestUnitPlacement();

            // The starting text matches what VictoryCheck writes while both counts are zero.
            BasesLeftToCapture = Tanarec.Instance.CreateTextAreaOverlay("Forts captured: Player 0/7 Computer 0/7", Color.Tomato, 15, 8);
            BasesLeftToCapture.SetScreenPosition(0.01f, 0.8f);
            BasesLeftToCapture.Scale = 0.8f;

            Reinforcements = Tanarec.Instance.CreateTextAreaOverlay("Reinforcements in 200", Color.Tomato, 15, 8);
            Reinforcements.SetScreenPosition(0.4f, 0.8f);
            Reinforcements.Scale = 0.8f;

            ExplosionManager.Instance.Init();

            // Two cloud layers. Each has its texture rectangle shifted by its own random amount so
            // the layers do not line up, and Update then scrolls both.
            for (int r = 0; r < 2; r++)
            {
                GraphicsQuad cloud;
                cloud = Tanarec.Instance.CreateGraphicsQuad("cloud");
                cloudList_.Add(cloud);
                float rand = Cleanbox.RandomNo();
                cloud.quad.TexcoordRectangle.X += rand;
                cloud.quad.TexcoordRectangle.Z += rand;
            }
        }

        private void VictoryCheck()
        {
            // Rewritten on every check, then overwritten below by countdown or defeat text where
            // that applies.
            BasesLeftToCapture.Text = "Forts captured: Player " + Victory_BasesBuilt[0] + "/7  Computer " + Victory_BasesBuilt[1] + "/7";
            for (int v = 0; v < 2; v++)
            {
                // A side at or above the required count advances the shared timer. The countdown
                // shows (10000 - timer) / 100 before the add, so a timer of 0 shows 100 and a
                // timer of 5000 shows 50.
                if (Victory_BasesBuilt[v] >= Victory_RequiredBases)
                {
                    if (v == 0) BasesLeftToCapture.Text = "Blue victory in " + ((10000 - VictoryTimer) / 100).ToString();
                    if (v == 1) BasesLeftToCapture.Text = "Red victory in " + ((10000 - VictoryTimer) / 100).ToString();
                    VictoryTimer += 10;
                    // Fires only when the timer is exactly 5000, which 500 ten-point steps from
                    // zero reach.
                    if (v == 1 && VictoryTimer == 5000)
                    {
                        ((BattleGameState)Tanarec.Instance.CurrentGameState).MessageListing.AddMessage("The enemy is close to victory.");
                    }
                    if (VictoryTimer > 10000)
                    {
                        // World state is torn down before the state change, and the return skips
                        // the rest of the check on the emptied lists.
                        Terminate();
                        SkirmishMenuGameState resultsstate = new SkirmishMenuGameState(Tanarec.Instance);
                        resultsstate.startupstate = "UI/Menus/ResultsMenu.txt";
                        Tanarec.Instance.CurrentGameState.ChangeGameState(resultsstate);
                        return;
                    }
                }
            }

            // Counts down from the update counter in a 20001-update cycle: UpdateCount 1 gives
            // 20000, shown as 200, and UpdateCount 20000 gives 1, shown as 0.
            int warsupplycount = (20000 + 1) - (Tanarec.Instance.UpdateCount) % (20000 + 1);
            Reinforcements.Text = "Reinforcements in " + (warsupplycount / 100);

            // Each flag starts true and is cleared when a squad of that side turns up. The loop
            // stops once both flags are cleared. With an empty SquadList both stay true, and the
            // later assignment shows "Computer defeated.".
            bool playerdefeated = true;
            bool enemydefeated = true;
            foreach (Squad s in SquadList)
            {
                if (s.CombatSide == Global.FRIEND) playerdefeated = false;
                if (s.CombatSide == Global.ENEMY) enemydefeated = false;
                if (!(playerdefeated || enemydefeated)) break;
            }
            if (playerdefeated || enemydefeated)
            {
                if (playerdefeated) BasesLeftToCapture.Text = "Player defeated.";
                if (enemydefeated) BasesLeftToCapture.Text = "Computer defeated.";

                // The timer grows a thousand per check here, so from zero it passes 10000 after 11
                // checks, about 110 updates.
                VictoryTimer += 1000;
                if(VictoryTimer > 10000)
                {
                    SkirmishMenuGameState resultsstate = new SkirmishMenuGameState(Tanarec.Instance);
                    resultsstate.startupstate = "UI/Menus/ResultsMenu.txt";
                    Tanarec.Instance.CurrentGameState.ChangeGameState(resultsstate);
                }
            }
        }

        public void Update()
        {
            // Fog visibility is refreshed only once every 101 updates, at phase 51.
            if(Tanarec.Instance.UpdateCount %101 == 51)
            {
                CalculateVisibilityList();
            }

            // Clouds scroll by a fixed texture offset each update.
            foreach (GraphicsQuad cloud in cloudList_)
            {
                cloud.quad.TexcoordRectangle.X += 0.00015f;
                cloud.quad.TexcoordRectangle.Z += 0.00015f;
            }

            // Every 10th update, one squad's position and life are sent, chosen round robin
            // through SyncID. With three squads, indices 0, 1, 2, 0 go out on four such updates,
            // and only squads of Global.MouseUsingPlayer are actually sent.
            if (Tanarec.Instance.UpdateCount % 10 == 0)
            {
                if (Tanarec.Instance.hasActiveSession() && SquadList.Count > 0)
                {
                    // SquadList may have shrunk since the last send, so the index is brought back
                    // into range before use.
                    if (SyncID >= SquadList.Count) SyncID = 0;
                    Squad mysquad = SquadList[SyncID];
                    if (mysquad != null)
                    {
                        if (mysquad.CombatSide == Global.MouseUsingPlayer)
                        {
                            NetworkHandler.SendPositionHP(mysquad.GUID, mysquad.Position, mysquad.Life);
                        }
                    }
                    SyncID++;
                    SyncID %= SquadList.Count;
                }
            }

            foreach (Squad S in SquadList)
            {
                S.Update();
                // Dead squads are only queued here. Removing them from SquadList inside this
                // foreach would throw, so UpdateSquadListings removes them after the loop.
                if (S.Life <= 0)
                {
                    SoundManager.Instance.Play("Explode");
                    RemovalSquadList.Add(S);
                    NetworkHandler.SendSquadDestroyed(S.GUID);
                }
            }

            foreach (Salvo S in SalvoList)
            {
                S.Update();
                // A salvo is queued only when it is out of shots and also reports that removal is
                // okay.
                if (S.NumberOfShots <= 0 && S.RemovalOkay())
                {
                    RemovalSalvoList.Add(S);
                }
            }

            // Squads go first because removing a squad queues the salvos that reference it. Those
            // salvos are then terminated in the same update by UpdateSalvoListings.
            UpdateSquadListings();
            UpdateSalvoListings();

            // Checked on the updated lists, so a battle's first update already counts its squads.
            if (Tanarec.Instance.UpdateCount % 10 == 1)
            {
                VictoryCheck();
            }

            // The enemy player and crates run after the lists are settled, so they see this
            // update's additions and removals.
            enemyplayer.Update();
            cratesystem.Update();
        }

        public void GraphicalUpdate()
        {
            foreach (Squad S in SquadList)
            {
                S.GraphicalUpdate();
            }
        }

        public void Terminate()
        {
            // Salvos are terminated before squads.
            foreach (Salvo S in SalvoList)
            {
                S.Terminate();
            }
            SalvoList.Clear();
            foreach (Squad S in SquadList)
            {
                S.Terminate();
            }
            SquadList.Clear();
            // Squads made during the last update would otherwise join the next battle.
            foreach (Squad S in ToBeAddedSquadList)
            {
                S.Terminate();
            }
            ToBeAddedSquadList.Clear();
            // These two lists exist only after Init, so Terminate must follow an Init.
            SquadListByCombatSide[0].Clear();
            SquadListByCombatSide[1].Clear();

            ExplosionManager.Instance.Clear();
            foreach (BaseSite B in BaseSiteList)
            {
                B.Terminate();
            }
            foreach(GraphicsQuad cloud in cloudList_)
            {
                Tanarec.Instance.DestroyGraphicsQuad(cloud);
            }
            cloudList_.Clear();

            BaseSiteList.Clear();
            StrategicBaseList.Clear();

            enemyplayer.Terminate();
            cratesystem.Terminate();
            Map.Terminate();
            Tanarec.Instance.DestroyOverlay(BasesLeftToCapture);
            Tanarec.Instance.DestroyOverlay(Reinforcements);
        }

        /// <summary>
        /// Makes 500 random placement attempts, so the number of fort sites differs from battle to
        /// battle. Each draw is scaled by the map size and shifted back by half; a draw of 0.5
        /// lands at 0 on that axis. A candidate is dropped if it lies within 140 of an existing
        /// site. It is also dropped unless its own tile and the tiles 10 units away along ±X and ±Z
        /// are all ' '.
        /// </summary>
        public void InitialiseBaseSites()
        {
            for (int b = 0; b < 500; b++)
            {
                Vector3 basepos = Vector3.Zero;
                basepos.X = Cleanbox.RandomNo() * Map.ActualMapSize.X - Map.ActualMapSize.X / 2;
                basepos.Y = 0;
                basepos.Z = Cleanbox.RandomNo() * Map.ActualMapSize.Y - Map.ActualMapSize.Y / 2;

                bool tooclose = false;
                foreach (BaseSite S in BaseSiteList)
                {
                    if (Cleanbox.InRange(basepos, S.Position, 140f))
                    {
                        tooclose = true;
                        break;
                    }
                }
                if (tooclose)
                {
                }
                else
                {
                    if (Map.GetMapTile(basepos) == ' ' &&
                            Map.GetMapTile(basepos - Vector3.UnitX * 10) == ' ' &&
                            Map.GetMapTile(basepos + Vector3.UnitX * 10) == ' ' &&
                            Map.GetMapTile(basepos - Vector3.UnitZ * 10) == ' ' &&
                            Map.GetMapTile(basepos + Vector3.UnitZ * 10) == ' ')
                    {
                        // Each accepted spot adds one StrategicBaseAI and one BaseSite at the same
                        // position, so the two lists grow together index for index.
                        StrategicBaseAI strategicbase = new StrategicBaseAI();
                        strategicbase.Position = basepos;
                        StrategicBaseList.Add(strategicbase);

                        BaseSite nsite = new BaseSite();
                        nsite.Position = basepos;
                        nsite.Init();
                        BaseSiteList.Add(nsite);

                        strategicbase.Init();
                    }
                }
            }
        }

        /// <summary>
        /// Snaps a build request to the first fort site within 10 of the position. It returns that
        /// site's position, or Vector3.Zero when no site is near. It also returns Vector3.Zero when
        /// a fort, or a wagon with construction under way, stands within 20 of that site.
        /// </summary>
        public Vector3 CheckBuildPossible(Vector3 position)
        {
            foreach (BaseSite bs in BaseSiteList)
            {
                if (Cleanbox.InRange(position, bs.Position, 10f))
                {
                    foreach (Squad s in SquadList)
                    {
                        if (s.SquadGenre == SquadGenres.SQUAD_Base)
                        {
                            if (Cleanbox.InRange(bs.Position, s.Position, 20f))
                            {
                                return Vector3.Zero;
                            }
                        }
                        if (s.SquadGenre == SquadGenres.SQUAD_Wagon)
                        {
                            Wagon wag = (Wagon)s;
                            if (wag.Construction > 0)
                            {
                                if (Cleanbox.InRange(bs.Position, s.Position, 20f))
                                {
                                    return Vector3.Zero;
                                }
                            }
                        }
                    }
                    return bs.Position;
                }
            }

            return Vector3.Zero;
        }

        /// <summary>
        /// Genre picks the squad subclass, and an unknown genre throws. The squad goes to the
        /// pending list rather than SquadList, so calls made while Update enumerates squads leave
        /// SquadList unchanged. The squad joins SquadList at the next UpdateSquadListings. GUIDs
        /// count up from 0 and are reset in Init.
        /// </summary>
        public Squad CreateSquad(int type, int genre, Vector3 position, int combatside, int allegiance)
        {
            Squad nsquad = null;
            switch ((SquadGenres)genre)
            {
                case SquadGenres.SQUAD_Pusher:
                    nsquad = new Pusher();
                    break;

                case SquadGenres.SQUAD_Skirmisher:
                    nsquad = new Skirmisher();
                    break;

                case SquadGenres.SQUAD_Slammer:
                    nsquad = new Slammer();
                    break;

                case SquadGenres.SQUAD_Builder:
                    nsquad = new Builder();
                    break;

                case SquadGenres.SQUAD_Artillery:
                    nsquad = new Artillery();
                    break;

                case SquadGenres.SQUAD_Wagon:
                    nsquad = new Wagon();
                    break;

                case SquadGenres.SQUAD_Base:
                    nsquad = new Base();
                    break;

                default: throw new System.Exception();
            }

            ToBeAddedSquadList.Add(nsquad);
            nsquad.SquadType = (SquadTypes)type;
            nsquad.Init(genre, position, combatside, allegiance);
            nsquad.GUID = GUIDCounter;
            GUIDCounter++;

            return nsquad;
        }

        private void UpdateSquadListings()
        {
            foreach (Squad S in RemovalSquadList)
            {
                if (S.SquadGenre == SquadGenres.SQUAD_Base)
                {
                    // Statistics are looked up by combat side, so the squad's side must be a valid
                    // controller index.
                    Global.PlayerController[S.CombatSide].PlayerStatistics.BasesLost++;
                }
                else
                {
                    Global.PlayerController[S.CombatSide].PlayerStatistics.UnitsLost++;
                }
                 ((BattleGameState)Tanarec.Instance.CurrentGameState).RemoveSquadFromSelection(S);
                 if (S.SquadGenre == SquadGenres.SQUAD_Base)
                 {
                     if (S.CombatSide == Global.FRIEND)
                     {
                         ((BattleGameState)Tanarec.Instance.CurrentGameState).MessageListing.AddMessage("The enemy has destroyed one of our forts!");
                         if (Victory_BasesBuilt[0] == Victory_RequiredBases)
                         {
                             ((BattleGameState)Tanarec.Instance.CurrentGameState).MessageListing.AddMessage("Our countdown to victory has been thwarted.");
                         }
                     }
                     else
                     {
                         ((BattleGameState)Tanarec.Instance.CurrentGameState).MessageListing.AddMessage("Our forces have destroyed an enemy fort.");
                         if (Victory_BasesBuilt[1] == Victory_RequiredBases)
                         {
                             ((BattleGameState)Tanarec.Instance.CurrentGameState).MessageListing.AddMessage("An enemy victory has been averted!");
                         }
                     }
                     // Losing a fort lowers that side's count and restarts the shared victory
                     // timer for both sides.
                     Victory_BasesBuilt[S.CombatSide]--;
                     VictoryTimer = 0;
                     // Frees the fort site within 10 of the lost fort so it can be built on again.
                     foreach (BaseSite B in BaseSiteList)
                     {
                         if (Cleanbox.InRange(S.Position, B.Position, 10f))
                         {
                             B.OccupyingBase = null;
                             break;
                         }
                     }
                 }

                // Salvos fired by or at the dead squad are queued once. The Contains check keeps a
                // salvo from being terminated twice in UpdateSalvoListings.
                foreach (Salvo sav in SalvoList)
                {
                    if (sav.Target == S || sav.Source == S)
                    {
                        if (!Instance.RemovalSalvoList.Contains(sav))
                        {
                            Instance.RemovalSalvoList.Add(sav);
                        }
                    }
                }
                S.Terminate();
                SquadList.Remove(S);

                // Only sides 0 and 1 have a side list to remove from.
                if (S.CombatSide >= 0 && S.CombatSide <= 1)
                {
                    SquadListByCombatSide[S.CombatSide].Remove(S);
                }
            }
            RemovalSquadList.Clear();

            foreach (Squad S in ToBeAddedSquadList)
            {
                if (S.SquadGenre == SquadGenres.SQUAD_Base)
                {
                    Global.PlayerController[S.CombatSide].PlayerStatistics.BasesBuilt++;
                }
                else
                {
                    Global.PlayerController[S.CombatSide].PlayerStatistics.UnitsBuilt++;
                }

                // A new fort claims the first site within 10 of it and raises its side's count.
                // Reaching the required count is announced once, at the exact moment it is
                // reached.
                if (S.SquadGenre == SquadGenres.SQUAD_Base)
                {
                    foreach (BaseSite B in BaseSiteList)
                    {
                        if (Cleanbox.InRange(S.Position, B.Position, 10f))
                        {
                            B.OccupyingBase = (Base)S;
                            break;
                        }
                    }
                    Victory_BasesBuilt[S.CombatSide]++;
                    if (S.CombatSide == Global.FRIEND)
                    {
                        string desc = Victory_BasesBuilt[0] + " forts.";
                        if (Victory_BasesBuilt[0] == 1) desc = " 1 fort.";
                        ((BattleGameState)Tanarec.Instance.CurrentGameState).MessageListing.AddMessage("We now control " + desc);
                        if (Victory_BasesBuilt[0] == Victory_RequiredBases)
                        {
                            ((BattleGameState)Tanarec.Instance.CurrentGameState).MessageListing.AddMessage("Our forces control most of the map.");
                            ((BattleGameState)Tanarec.Instance.CurrentGameState).MessageListing.AddMessage("Protect the forts to secure victory.");
                        }
                    }
                    else 
                    {
                        string desc = Victory_BasesBuilt[1] + " forts.";
                        if (Victory_BasesBuilt[1] == 1) desc = " 1 fort.";
                        ((BattleGameState)Tanarec.Instance.CurrentGameState).MessageListing.AddMessage("The enemy has captured " + desc);
                        if (Victory_BasesBuilt[1] == Victory_RequiredBases)
                        {
                            ((BattleGameState)Tanarec.Instance.CurrentGameState).MessageListing.AddMessage("The enemy has overrun the map!");
                            ((BattleGameState)Tanarec.Instance.CurrentGameState).MessageListing.AddMessage("Prevent their victory by destroying their forts.");
                        }
                    }
                }

                // From here the squad takes part in the next Update loop and in queries such as
                // CountUnits.
                SquadList.Add(S);

                if (S.CombatSide >= 0 && S.CombatSide <= 1)
                {
                    SquadListByCombatSide[S.CombatSide].Add(S);
                }
            }
            ToBeAddedSquadList.Clear();
        }

        /// <summary>
        /// Unlike squads, a salvo goes straight into SalvoList, and Init runs before Source and
        /// Target are set.
        /// </summary>
        public Salvo CreateSalvo(Squad source, Squad target)
        {
            ShellSalvo S = new ShellSalvo();
            SalvoList.Add(S);
            S.Init();
            S.Source = source;
            S.Target = target;
            return S;
        }

        private void UpdateSalvoListings()
        {
            foreach (Salvo S in RemovalSalvoList)
            {
                S.Terminate();
                SalvoList.Remove(S);
            }
            RemovalSalvoList.Clear();
        }

        /// <summary>
        /// Pending queues filled during an update and emptied by the listing methods at its end.
        /// </summary>
        public List<Squad> ToBeAddedSquadList = new List<Squad>();
        public List<Squad> RemovalSquadList = new List<Squad>();
        public List<Salvo> RemovalSalvoList = new List<Salvo>();

        /// <summary>
        /// Counts squads of the given side within range; squads still pending in ToBeAddedSquadList
        /// are not counted.
        /// </summary>
        public int CountUnits(Vector3 position, float range, int combatside)
        {
            int result = 0;

            foreach (Squad S in SquadList)
            {
                if (S.CombatSide == combatside)
                {
                    if (Cleanbox.InRange(position, S.Position, range))
                    {
                        result++;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Only side 1 squads are evaluated. With fog off, all of them are shown. With fog on, each
        /// non-fort squad is shown only if some side 0 squad is within that side 0 squad's own
        /// visibility range. Forts keep whatever Visible value they already had.
        /// </summary>
        public void CalculateVisibilityList()
        {
            if (!EVTARO_Game.FogOfWarActive)
            {
                foreach (Squad VS in SquadListByCombatSide[1])
                {
                    VS.Visible = true;
                }
                return;
            }

            foreach (Squad VS in SquadListByCombatSide[1])
            {
                if (VS.SquadGenre == SquadGenres.SQUAD_Base)
                {
                    continue;
                }

                bool Visible = false;
                foreach (Squad S in SquadListByCombatSide[0])
                {
                    if (Cleanbox.InRange(S.Position, VS.Position, S.VisibilityRange))
                    {
                        Visible = true;
                        break;
                    }
                }

                VS.Visible = Visible;
            }
        }

        /// <summary>
        /// Round-robin index into SquadList for the periodic network sync.
        /// </summary>
        private int SyncID = 0;

        /// <summary>
        /// The single instance is created when the type is first used. Init must run before Update
        /// or Terminate because the side lists and Map are set up there.
        /// </summary>
        public static World Instance { get { return instance; } }
        private static readonly World instance = new World();
        private World() { }

        public MapManager Map;
    }
}
