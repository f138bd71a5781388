/*
 * Runs the battle screen: a freehand loop selection tool and the game state that drives a match.
 * BattleGameState.Init builds the world, menus, controllers and an ink-pot overlay, and Terminate
 * tears the same pieces down. Update applies network input, then player controllers, then the
 * world simulation. GraphicsUpdate polls held keys to order wagon, base and unit construction,
 * sending each order through NetworkHandler. Mouse handlers route a left press to the menu button,
 * the in-game menu, the minimap, a squad drag or a new CircleSelection loop, in that order of
 * priority, and a left release closes the loop and applies it to the shared SquadSelection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MIRELIX
{
    /// <summary>
    /// Records a freehand loop drawn with the left mouse button and, on release, adds each
    /// non-enemy, non-base squad whose screen position lies inside it to SquadSelect. Points are
    /// kept twice: in screen space for the inside test, and in world space in CircleSelectPointList
    /// for the visible trail.
    /// </summary>
    public class CircleSelection
    {
        /// <summary>
        /// True only between BeginCircleSelect and EndCircleSelect; Update ignores the mouse while
        /// it is false.
        /// </summary>
        public bool CircleSelect = false;
        /// <summary>
        /// Last vertex stored, in screen space, used to space out the recorded points.
        /// </summary>
        public Vector2 LastCirclePoint;

        private const float dragpointseparationdistance = 2f;
        /// <summary>
        /// Loop vertices in the order drawn, in the same screen coordinates as MousePos.
        /// </summary>
        public LinkedList<Vector2> CircleSelectPoints = new LinkedList<Vector2>();
        public ArrowWayPoints CircleSelectPointList;
        /// <summary>
        /// Receives the loop's result; Init does not set it, so it must be assigned before
        /// EndCircleSelect runs.
        /// </summary>
        public SquadSelection SquadSelect;

        /// <summary>
        /// Must run before BeginCircleSelect or Update, since it creates the trail object they add
        /// points to; it also drops any half-drawn loop.
        /// </summary>
        public void Init()
        {
            CircleSelectPointList = new ArrowWayPoints(2);
            CircleSelectPointList.ArrowMaterialName = "CircleSelect";

            CircleSelect = false;
            LastCirclePoint = Vector2.Zero;
            CircleSelectPoints.Clear();
        }
        public void Update(Vector2 MousePos)
        {
            if (!CircleSelect)
                return;

            // A vertex is stored only when Cleanbox.InRange does not report the mouse within 0.02
            // of LastCirclePoint, so holding the cursor still adds no points.
            if (!Cleanbox.InRange(MousePos, LastCirclePoint, 0.02f))
            {
                Vector2 addpoint = new Vector2(MousePos.X, MousePos.Y);
                
                CircleSelectPoints.AddLast(addpoint);
                LastCirclePoint = addpoint;

                // The trail gets the world point under the vertex, projected with the camera as it
                // is at this moment.
                CircleSelectPointList.AddPoint(Tanarec.Instance.ScreenToWorld(addpoint));
                
            }
        }

        public void BeginCircleSelect(Vector2 MousePos)
        {
            CircleSelect = true;

            // The start point becomes the first vertex; Init and EndCircleSelect clear the list,
            // so a fresh loop starts from here.
            CircleSelectPoints.AddFirst(MousePos);

            LastCirclePoint = new Vector2(MousePos.X, MousePos.Y);

            CircleSelectPointList.AddPoint(Tanarec.Instance.ScreenToWorld(MousePos));
            
        }
        /// <summary>
        /// Squads are tested in screen space, so the result depends on the camera at release, not
        /// on the camera while the loop was drawn.
        /// </summary>
        public void EndCircleSelect(Vector2 MousePos)
        {
            if (CircleSelect)
            {
                System.Console.WriteLine("CircleSelectPoints.Count" + CircleSelectPoints.Count);

                foreach (Squad squad in World.Instance.SquadList)
                {
                    if (squad.CombatSide == Global.ENEMY)
                        continue; //no enemies.
                    if (squad.SquadGenre == SquadGenres.SQUAD_Base)
                        continue;
                    // Projecting each squad to the screen puts it in the same coordinates as the
                    // recorded vertices for Cleanbox.PointInPoly.
                    Vector2 squadscreenpos = Tanarec.Instance.WorldToScreen(squad.Position);

                    if (Cleanbox.PointInPoly(squadscreenpos, CircleSelectPoints))
                    {
                        // This method only appends to the multi-selection; it never removes
                        // entries.
                        SquadSelect.MultipleSelectedSquads.AddLast(squad);
                    }
                }
                CircleSelectPoints.Clear();
                CircleSelect = false;
                CircleSelectPointList.Clear();
            }

            // Runs even when no loop was active, so any left release clears the single selected
            // squad.
            SquadSelect.SelectedSquad = null;



        }

    }

    /// <summary>
    /// Game state for a running battle; its UI pieces are created with the object and are
    /// initialised and terminated together with the state.
    /// </summary>
    public class BattleGameState : BaseGameState
    {
        public UnitDetailedDisplay DetailedDisplay = new UnitDetailedDisplay();
        public inGameMenu InGamemenu = new inGameMenu();
        public MessageStack MessageListing = new MessageStack();
        public BuildMenu BuildMenuListing = new BuildMenu();
        public Tutorial TutorialListing = new Tutorial();
        public GUI gui = new GUI();

        public BattleGameState()
        {

        }

        /// <summary>
        /// Keeps the given engine object in the tanarec field; the parameterless constructor leaves
        /// that field unset.
        /// </summary>
        public BattleGameState(Tanarec tanarec)
        {
            this.tanarec = tanarec;
        }
        /// <summary>
        /// Frames left before another caravan may be ordered from a base; GraphicsUpdate lowers it
        /// by one per call, and the E key adds 50.
        /// </summary>
        int generatecaravantimer = 0;

        TextOverlayElement MultitouchOffsetDisplay;
        OverlayElement MultitouchOffsetCalibration;


        /// <summary>
        /// HideBaseHP walks World.Instance.SquadList, so it comes after World.Instance.Init.
        /// </summary>
        public override void Init()
        {
            gui.Init();

            World.Instance.Init();
            BuildMenuListing.Init();
            for (int i = 0; i < Global.PlayerControllerCount; i++)
            {
                Global.PlayerController[i].GameInit();
            }

            HideBaseHP();

            DetailedDisplay.Init();
            InGamemenu.Init();


            Tanarec.Instance.CameraMatrix.Position = new Vector3(203, -300, -158);

            // Clears any loop trail and selection left over from an earlier state, since the
            // CircleSelection and SquadSelection objects outlive this state.
            Tanarec.Instance.CircleSelect.CircleSelectPointList.Clear();
            Tanarec.Instance.SquadSelect.Init();
            MessageListing.Init();
            TutorialListing.Init();

            // The overlay handle is kept in Inkpot so that Terminate can destroy it.
            Inkpot = Tanarec.Instance.CreateOverlay("UI/InGame/InkPot",
                                        0.666174f, 0.603563f, 0.333966f, 0.397187f,
                                        7, SpriteBlendMode.AlphaBlend, false);



        }

        /// <summary>
        /// The cast to Base relies on squads of genre SQUAD_Base being Base objects.
        /// </summary>
        private void ShowBaseHP()
        {
            foreach (Squad squad in World.Instance.SquadList)
            {
				if (squad.SquadGenre == SquadGenres.SQUAD_Base)
				{
					((Base)squad).ShowHP();
				}
            }
        }

        private void HideBaseHP()
        {
            foreach (Squad squad in World.Instance.SquadList)
            {
				if (squad.SquadGenre == SquadGenres.SQUAD_Base)
				{
					((Base)squad).HideHP();
				}
            }
        }

        /// <summary>
        /// One simulation step: the tutorial, then incoming network messages, so remote orders are
        /// applied before the local controllers and the world advance in this step.
        /// </summary>
        public override void Update()
        {
            TutorialListing.Update();

            Tanarec.Instance.NetworkUpdate();

            for (int i = 0; i < Global.PlayerControllerCount; ++i)
            {
                Global.PlayerController[i].GameUpdate();
            }

            // Held F, H, T and G keys nudge the multitouch offset by 0.001 per Update; holding H
            // for 100 updates moves X by 0.1.
            if (Tanarec.Instance.GetKeyState(Keys.F))
            {
                Tanarec.Instance.MultitouchOffset.X -= (0.001f);
            }
            if (Tanarec.Instance.GetKeyState(Keys.H))
            {
                Tanarec.Instance.MultitouchOffset.X += (0.001f);
            }
            if (Tanarec.Instance.GetKeyState(Keys.T))
            {
                Tanarec.Instance.MultitouchOffset.Y -= (0.001f);
            }
            if (Tanarec.Instance.GetKeyState(Keys.G))
            {
                Tanarec.Instance.MultitouchOffset.Y += (0.001f);
            }

            World.Instance.Update();
            World.Instance.Map.Update();
            // Called last, so a pending state switch ends this battle after its world update.
            base.Update();
        }

        /// <summary>
        /// Polls held keys rather than key presses, so an order repeats on every frame its key
        /// stays down unless a check below stops it.
        /// </summary>
        public override void GraphicsUpdate()
        {
            // Counts down to zero and stops there.
            if (generatecaravantimer > 0)
                generatecaravantimer--;

            InGamemenu.Update(Tanarec.Instance.MousePos.X, Tanarec.Instance.MousePos.Y);
            DetailedDisplay.Update();

            if (DetailedDisplay.squad != null)
            {
                if (DetailedDisplay.squad.SquadGenre == SquadGenres.SQUAD_Wagon)
                {
                    if (Tanarec.Instance.GetKeyState(Keys.D1))
                    {
						// A result of Vector3.Zero is treated as no valid building spot.
						Vector3 buildLoc = World.Instance.CheckBuildPossible(DetailedDisplay.squad.Position);
						if (buildLoc != Vector3.Zero)
						{
                        	Wagon caravan = (Wagon)DetailedDisplay.squad;
                        	// Only a wagon whose Construction has reached ConstructionRequired can
                        	// found a base; it is built locally and the same order is sent to
                        	// peers.
                        	if (caravan.Construction >= caravan.ConstructionRequired)
                        	{
                            	caravan.Construct(buildLoc);
								NetworkHandler.SendConstructBase(caravan.GUID, buildLoc);
                            	SoundManager.Instance.Play("BeginBuild");
                        	}
						}
                    }

                    if (Tanarec.Instance.GetKeyState(Keys.D2))
                    {
                        Wagon caravan = (Wagon)DetailedDisplay.squad;
                        // Cancelling is allowed only while the construction is unfinished.
                        if (caravan.Construction < caravan.ConstructionRequired)
                        {
                            caravan.CancelConstruct();
							NetworkHandler.SendCancelConstructBase(caravan.GUID);
                        }
                    }

                }

                if (DetailedDisplay.squad.SquadGenre == SquadGenres.SQUAD_Base)
                {
                    Base basesquad = (Base)DetailedDisplay.squad;


                    // A caravan needs more than 100 supply in the base's silos and an expired
                    // timer. For example, with 101 supply and the timer at 0, pressing E orders
                    // one caravan and blocks the next for 50 frames.
                    if (basesquad.GetResourceSilos().Supply > 100)
                    {
                        if (generatecaravantimer <= 0)
                        {
                            if (Tanarec.Instance.GetKeyState(Keys.E))
                            {
                                // The order is sent to peers before the local caravan is
                                // generated.
                                NetworkHandler.SendCreateWagon(basesquad.GUID);
                                Resource resource = (Resource)basesquad.GetBaseComponent(BaseComp.COMPONENT_Resource);
                                resource.GenerateCaravan();
                                generatecaravantimer += 50;
                            }
                        }
                    }


                    Construction construct = (Construction)basesquad.GetBaseComponent(BaseComp.COMPONENT_Construction);

                    // Keys act on the queue only while it holds entries; D0 cancels the current
                    // build, sending the cancel to peers before applying it locally.
                    if (construct.Count > 0)
                    {
                        if (Tanarec.Instance.GetKeyState(Keys.D0))
                        {
							NetworkHandler.SendCancelConstruction(construct.Parent.GUID);
                            construct.CancelConstruct();
                        }

                        // New orders are accepted only once the current build amount has reached
                        // its build time.
                        if (construct.BuildAmount >= construct.BuildTime)
                        {
                            // Keys.D1 through D9 are consecutive enum values, so D1 + i maps digit
                            // keys 1 to 9 onto indices 0 to 8; pressing 3 gives i = 2.
                            for (int i = 0; i < 9; i++)
                            {
                                // The else binds to the Shift test, so with digit i held, Shift
                                // orders component i and no Shift orders unit i; the sound plays
                                // only when the local Construct call accepts the order.
                                if (Tanarec.Instance.GetKeyState((Keys)((int)Keys.D1 + i)))
                                    if (Tanarec.Instance.GetKeyState(Keys.LeftShift)) //Component Constructing Begin
                                    {
										  NetworkHandler.SendBaseConstructionOrder(basesquad.GUID, (int)ConstructionTypes.CONSTRUCT_Component, i);
                                        if (construct.Construct(ConstructionTypes.CONSTRUCT_Component, i))
                                            SoundManager.Instance.Play("BeginBuild");
                                    }
                                    else //Unit Constructing Begin
                                    {
										NetworkHandler.SendBaseConstructionOrder(basesquad.GUID, (int)ConstructionTypes.CONSTRUCT_Unit, i);
                                        if (construct.Construct(ConstructionTypes.CONSTRUCT_Unit, i))
                                            SoundManager.Instance.Play("BeginBuild");
                                    }

                            }
                        }
                    }
                }
            }//if end


            // Controllers and the world's graphical state update after the key-driven orders
            // above.
            for (int i = 0; i < Global.PlayerControllerCount; ++i)
            {
                Global.PlayerController[i].GraphicsUpdate();
            }

            World.Instance.GraphicalUpdate();
        }

        /// <summary>
        /// Tears down what Init set up, starting with the overlay it created.
        /// </summary>
        public override void Terminate()
        {
            Tanarec.Instance.DestroyOverlay(Inkpot);

            for (int i = 0; i < Global.PlayerControllerCount; ++i)
            {
                Global.PlayerController[i].GameTerminate();
            }

            World.Instance.Terminate();
            BuildMenuListing.Terminate();
            InGamemenu.Terminate();
            DetailedDisplay.Terminate();
            MessageListing.Terminate();
            TutorialListing.Terminate();
        }


        /// <summary>
        /// Each stage consumes the click and returns: the menu button, the open menu, the minimap
        /// (only with no squad selected and no loop in progress), a squad drag, and finally a new
        /// loop.
        /// </summary>
        public override void LButtonDown()
        {
            bool buttonClicked = false;
            // The menu button is a fixed rectangle in normalized screen coordinates; a press at
            // (0.8, 0.95) falls inside it and toggles the in-game menu.
            buttonClicked = Cleanbox.Within(Tanarec.Instance.MousePos,
                                            new Vector2(0.7666016f, 0.9388021f),
                                            new Vector2(0.8378906f, 0.9674479f));

            if (buttonClicked)
            {
                inGameMenu gamemenu = ((BattleGameState)Tanarec.Instance.CurrentGameState).InGamemenu;
                if (!gamemenu.IsVisible)
                {
                    gamemenu.Show();
                }
                else
                {
                    gamemenu.Hide();
                }
                return;
            }



            buttonClicked = InGamemenu.MouseClick(Tanarec.Instance.MousePos.X,
                                                    Tanarec.Instance.MousePos.Y);

            if (buttonClicked)
                return;

            //do we want to move? do we want to create a circle selection?
            if (Tanarec.Instance.SquadSelect.SelectedSquad == null
                && Tanarec.Instance.CircleSelect.CircleSelect == false)
            {
                bool minimapClicked = World.Instance.Map.MinimapClick(Tanarec.Instance.MousePos);
                if (minimapClicked)
                    return;
            }

            //not map, try move.
            if (Tanarec.Instance.SquadSelect.BeginSquadDrag(Tanarec.Instance.MousePos))
            {
                //wants to drag.  no circle select
                return;
            }

            //not drag start circleselect?
            Tanarec.Instance.CircleSelect.BeginCircleSelect(Tanarec.Instance.MousePos);
        }

        public override void LButtonUp()
        {
            // Collects every wagon and caravan of the player's side, so a release near a base
            // redirects all of them there.
            LinkedList<Squad> playerwagons = new LinkedList<Squad>();
            foreach (Squad squad in World.Instance.SquadList)
            {
                if (squad.CombatSide != Global.ENEMY && (squad.SquadGenre == SquadGenres.SQUAD_Wagon ||
                 squad.SquadGenre == SquadGenres.SQUAD_Caravan))
                {
                    playerwagons.AddLast(squad);
                }
            }

            if (playerwagons.Count > 0)
            {
                //get position of mouse in world.

                Vector3 worldpos = Tanarec.Instance.ScreenToWorld(Tanarec.Instance.MousePos);

                foreach (Squad squad in World.Instance.SquadList)
                {
                    if (squad.SquadGenre == SquadGenres.SQUAD_Base && squad.CombatSide != Global.ENEMY)
                    {
                        // A base of the player's side counts as hit within 5 world units of the
                        // release point; if several are in range, the last one in the list wins.
                        if (Cleanbox.InRange(worldpos, squad.Position, 5.0f))
                        {
                            foreach (Wagon wagon in playerwagons)
                            {
                                wagon.DestinationBase = squad;
								NetworkHandler.SendSetWagonDestination(wagon.GUID, squad.GUID);
                            }
                        }
                    }
                }
            }

            // Selection markers are hidden for every squad before the loop result is applied.
            foreach (Squad squad in World.Instance.SquadList)
            {
                if (squad.selectednode != null)
                    squad.selectednode.Visible = false;
            }

            Tanarec.Instance.CircleSelect.EndCircleSelect(Tanarec.Instance.MousePos);

            DetailedDisplay.Hide();
            Tanarec.Instance.SquadSelect.Reset();

            return;
        }

        public override void RButtonDown()
        {

        }

        /// <summary>
        /// Picks the squad nearest the cursor on screen, shows its marker if it is a base, and
        /// opens the detail panel for it.
        /// </summary>
        public override void RButtonUp()
        {
            foreach (Squad squad in World.Instance.SquadList)
            {
                if (squad.selectednode != null)
                    squad.selectednode.Visible = false;
            }

            Vector2 mousepos = Tanarec.Instance.MousePos;
            // Distances are compared squared, so 0.05 * 0.05 = 0.0025 is a 0.05 radius: a squad
            // 0.03 away (0.0009) qualifies, one 0.06 away (0.0036) does not. Strict < keeps the
            // first of equally near squads.
            float lowestdist = 0.05f * 0.05f;
            Squad closestsquad = null;


            foreach (Squad squad in World.Instance.SquadList)
            {
                Vector2 squadscreenpos = Tanarec.Instance.WorldToScreen(squad.Position);
                float screenspacedist = Cleanbox.Dist2DSquared(mousepos, squadscreenpos);

                if (screenspacedist < lowestdist)
                {
                    closestsquad = squad;
                    lowestdist = screenspacedist;
                }
            }


            if (closestsquad != null)
            {
                if (closestsquad.SquadGenre == SquadGenres.SQUAD_Base)
                {
                    if (closestsquad.selectednode != null)
                        closestsquad.selectednode.Visible = true;
                }
            }

			// Same nearest-squad search as above, over every genre, feeding the detail panel; with
			// no squad in range the panel is hidden.
			float lowestdist2 = 0.05f * 0.05f;
            Squad squadToShow = null;
			squadToShow = null;
			foreach (Squad squad in World.Instance.SquadList)
			{
				Vector2 squadscreenpos = Tanarec.Instance.WorldToScreen(squad.Position);
				float screenspacedist = Cleanbox.Dist2DSquared(Tanarec.Instance.MousePos, squadscreenpos);

				if (screenspacedist < lowestdist2)
				{
					squadToShow = squad;
					lowestdist2 = screenspacedist;
				}
			}

			if (squadToShow != null)
			{
				DetailedDisplay.Show(squadToShow);
			}
			else
				DetailedDisplay.Hide();
        }

        /// <summary>
        /// Stores the world point under the cursor as the camera's last ground position.
        /// </summary>
        public override void MButtonDown()
        {
            Tanarec.Instance.CameraLastGroundPos = Tanarec.Instance.ScreenToWorld(Tanarec.Instance.MousePos);
        }

        public override void MButtonUp()
        {

        }

        /// <summary>
        /// Keyboard input goes only to the controller of the mouse-using player.
        /// </summary>
        public override void KeyPressed(Keys key)
        {
            Global.PlayerController[Global.MouseUsingPlayer].KeyPressed(key);
        }

        public override void KeyReleased(Keys key)
        {
            
            // Every released key is first passed by name to Command, for example Keys.Escape as
            // "Escape".
            Command.call(key.ToString());

			gui.KeyReleased(key);
            Global.PlayerController[Global.MouseUsingPlayer].KeyReleased(key);
            // Escape toggles the in-game menu in the same way as the on-screen button in
            // LButtonDown.
            if (key == Keys.Escape)
            {
                inGameMenu gamemenu = ((BattleGameState)Tanarec.Instance.CurrentGameState).InGamemenu;
                if (!gamemenu.IsVisible)
                {
                    gamemenu.Show();
                }
                else
                {
                    gamemenu.Hide();
                }
            }
            // NumPad0 and NumPad1 only write a log line while a base is shown.
            if (DetailedDisplay.squad != null && DetailedDisplay.squad.SquadGenre == SquadGenres.SQUAD_Base)
            {
                if (key == Keys.NumPad0)
                {
                    Console.WriteLine("bulding some stuff: " + key.ToString());
                }
                if (key == Keys.NumPad1)
                    Console.WriteLine("bulding some stuff: " + key.ToString());
            }
        }

        public override void ButtonReleased(Buttons button)
        {
            // Gamepad buttons are passed by name, for example Buttons.A as "A".
            Command.call(button.ToString());
        }

        /// <summary>
        /// Hides the detail panel first if it shows this squad, so the panel does not stay on a
        /// squad that has left the selection.
        /// </summary>
        public void RemoveSquadFromSelection(Squad squad)
        {
            if (DetailedDisplay.squad == squad)
            {
                DetailedDisplay.Hide();
            }
            Tanarec.Instance.SquadSelect.RemoveFromSelection(squad);
        }

        /// <summary>
        /// Created in Init and destroyed in Terminate.
        /// </summary>
        OverlayElement Inkpot;
    }
}
