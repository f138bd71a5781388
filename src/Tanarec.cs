/*
 * A single shared engine object that owns the camera, the overlay layers, mouse and touch input,
 * the selection tools and the network session, and drives each frame. InitTanarec must run first:
 * it builds the camera, the overlays, the cursor, the first game state and the touch listener.
 * FastUpdate then clamps the camera in battle, runs queued touch input, moves the camera, and runs
 * fixed 0.01-second game steps before one graphics update. Touch events arrive on another thread
 * and are queued for the game thread, and network calls pass through to a plugin.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MIRELIX {
	public class Tanarec {
		/// <summary>
		/// Twenty-one layers, indexed by the zorder or layer argument of the create methods; each
		/// is given a render queue 10 higher than its index.
		/// </summary>
		public Overlay[] OverlayContainer = new Overlay[21];

		public SceneMatrix CameraMatrix;
		public Camera mCamera;
		public Viewport mViewport;
		public float WindowTop;
		public float WindowLeft;
		public float WindowWidth;
		public float WindowHeight;
		/// <summary>
		/// Heights are negative, so MIN (-150) is the highest camera Y allowed and MAX (-750) the
		/// lowest; in battle FastUpdate holds Y between them.
		/// </summary>
		public float MINCAMERAHEIGHT = -150.0f;
		public float MAXCAMERAHEIGHT = -750.0f;
		/// <summary>
		/// Zoom velocity set from the scroll wheel and reduced by 10% on each call of
		/// UpdateCameraMapControls.
		/// </summary>
		Vector3 CameraScrollAccel;
		public Vector3 CameraLastGroundPos;
		/// <summary>
		/// Heading in radians for W/S/A/D movement, starting at 1.57 (about a quarter turn); J and
		/// L change it in step with the orientation.
		/// </summary>
		float CameraHeading = 1.57f;
		/// <summary>
		/// Wheel value from the previous call; the difference gives the scroll delta.
		/// </summary>
		float PreviousScrollWheelValue;

		public bool LMouseState = false;
		public bool RMouseState = false;
		public bool MMouseState = false;
		/// <summary>
		/// Pointer position as window fractions, 0 to 1 on each axis, starting at the centre.
		/// </summary>
		public Vector2 MousePos = new Vector2(0.5f, 0.5f);
		static int NameCounter = 0;
		public OverlayElement MouseCursor;
		/// <summary>
		/// True while exactly one touch is down; the touch then drives MousePos and counts as a
		/// held left button.
		/// </summary>
		bool hasMultitouchMouse = false;
		Vector2 MultitouchMousePos;
		
		public ContentManager Content;
		/// <summary>
		/// Created once, up front, and reached through Instance; the constructor is private.
		/// </summary>
		private static readonly Tanarec instance = new Tanarec();
		public BaseGameState CurrentGameState = null;
		/// <summary>
		/// Seconds of frame time not yet spent on fixed 0.01-second game steps.
		/// </summary>
		private float FrameTime = 0;
		int tanarecupdatecount = 0;
		public TextOverlayElement accels;
		public bool Paused = false;
		public MultiTouch MultiTouchInput;
		public SquadSelection SquadSelect = new SquadSelection();
		public CircleSelection CircleSelect = new CircleSelection();

		public float joystickfalloff = 0.6f;
		public float slowvalue = 200.0f;

		Dictionary<string, BillboardSet> BillboardSetHashTable = new Dictionary<string, BillboardSet>();

		//---------------- Network
		bool allowNetwork = false;
		/// <summary>
		/// Create and join go through this plugin only after its Init has succeeded in NetworkInit
		/// and set allowNetwork.
		/// </summary>
		NetworkPlugin net = new NetworkLG();
		public static TextOverlayElement NetworkStatus;
		
		//--------------
		//MultitouchMouse
		public Vector2 MultitouchOffset;
		public Vector2 MultitouchOffsetTopLeft;
		public Vector2 MultitouchOffsetBottomRight;
		//--------------
		Tanarec() {
		}

		public static Tanarec Instance {
			get {
				return instance;
			}
		}
		//-----------------------------------------------------------------

		public void InitTanarec() {
			// Content must be set before this runs, because the cursor overlay and the status text
			// are loaded through it.
			mCamera = new Camera();
			CameraMatrix = new SceneMatrix();
			// Starts looking straight down from 150 units above the origin, with -Z as screen up;
			// FastUpdate replaces the view each frame with CameraMatrix.Matrix.
			mCamera.View = Matrix.CreateLookAt(new Vector3(0.0f, 150.0f, 0.0f), Vector3.Zero, -Vector3.UnitZ);
			// 45-degree vertical field of view, 4:3 aspect, near plane 0.1 and far plane 1200.
			mCamera.Projection = Matrix.CreatePerspectiveFieldOfView
						(MathHelper.ToRadians(45.0f), 4.0f / 3.0f, 0.1f, 1200.0f);

			CameraMatrix.Matrix = mCamera.View;
			CameraMatrix.Position = new Vector3(203.0f, -300, -158.0f);
			

			SoundManager.Instance.Init();

			// Layers must exist before InitInputSystem adds the cursor to layer 20 and before the
			// status text is added to layer 9.
			InitOverlaySystem();
			InitInputSystem();
			CurrentGameState = new SkirmishMenuGameState(Instance);
			CurrentGameState.Init();	

			for (int i = 0; i < Global.PlayerControllerCount; i++) {
				Global.PlayerController[i].Init();
			}

			//Network Status
			NetworkStatus = Instance.CreateTextAreaOverlay("Network initialised", new Color(1, 1, 1), 9, 9);
			// Status text at three-quarter scale near the top of the screen, kept hidden until a
			// session is created or joined or a peer joins or leaves.
			NetworkStatus.Scale = 0.75f;
			NetworkStatus.SetScreenPosition( 0.4f, 0.0f);
			NetworkStatus.Hide();
			
			SquadSelect.Init();
			CircleSelect.Init();
			CircleSelect.SquadSelect = SquadSelect;

			// Opens the touch listener on port 3333; FastUpdate calls its Update every frame, so
			// it has to exist before the first frame.
			InitMultitouch();
			
		}
		//----------------------------------------------------------------

		private void InitOverlaySystem() {
			// Layer i gets render queue i + 10, so layer 0 gets 10 and layer 20, the cursor's,
			// gets 30.
			for (int i = 0; i < 21; i++) { 
				OverlayContainer[i] = new Overlay();
				OverlayContainer[i].RenderQueue = (i + 10);
			}
		}

		/// <summary>
		/// The texture is loaded and the sprite is added to the layer given by zorder, so zorder
		/// must be 0 to 20. A failed load or a bad index throws to the caller.
		/// </summary>
		public OverlayElement CreateOverlay(string materialname ,float x, float y, float width, float height, int zorder) {
			OverlayElement sprite = new OverlayElement(Content.Load<Texture2D>(materialname));
			sprite.X = x;
			sprite.Y = y;
			sprite.Width = width;
			sprite.Height = height;
			sprite.ZOrder = zorder;
			OverlayContainer[zorder].AddOverlayElement(sprite);
			return sprite;
		}

		/// <summary>
		/// Unlike the overload above, any exception, from loading or from a zorder outside 0 to 20,
		/// is written to the console. A bare element that is on no layer is then returned in place
		/// of the sprite.
		/// </summary>
		public OverlayElement CreateOverlay(string materialname, float x, float y, float width, float height, int zorder, SpriteBlendMode blendmode, bool useoriginalsize){
			try {
			OverlayElement sprite = new OverlayElement(Content.Load<Texture2D>(materialname));
			
				sprite.X = x;
				sprite.Y = y;
				sprite.Width = width;
				sprite.Height = height;
				sprite.ZOrder = zorder;
				OverlayContainer[zorder].AddOverlayElement(sprite);
				sprite.UseOriginalSize = useoriginalsize;
				sprite.BlendMode = blendmode;

				return sprite;
			}
			catch (Exception ex) {
				Console.WriteLine(ex.ToString());
			}
			return new OverlayElement();
		}

		/// <summary>
		/// Text always uses the WolfsRain font; the layer comes from the layer argument, while
		/// zorder is only stored on the element.
		/// </summary>
		public TextOverlayElement CreateTextAreaOverlay(string caption, Color colour, int zorder, int layer) {
			TextOverlayElement textsprite = new TextOverlayElement(Instance.Content.Load<SpriteFont>("Font/WolfsRain"), caption);
			textsprite.Colour = colour;
			OverlayContainer[layer].AddOverlayElement(textsprite);
			textsprite.ZOrder = zorder;
			return textsprite;
		}

		/// <summary>
		/// Loads the font named fontname from the Font folder.
		/// </summary>
		public TextOverlayElement CreateTextAreaOverlay(string caption, String fontname, Color colour, int zorder, int layer) {
			TextOverlayElement textsprite = new TextOverlayElement(Instance.Content.Load<SpriteFont>("Font/" + fontname), caption);
			textsprite.Colour = colour;
			OverlayContainer[layer].AddOverlayElement(textsprite);
			textsprite.ZOrder = zorder;
			return textsprite;
		}

		/// <summary>
		/// Removes the element from whichever layer holds it, found through its Parent.
		/// </summary>
		public void DestroyOverlay(OverlayElement overlayelement) {
			overlayelement.Parent.RemoveOverlayElement(overlayelement);
		}

		public void DestroyOverlay(TextOverlayElement textElement) {
			textElement.Parent.RemoveOverlayElement(textElement);
		}

		public void FadeMaterial(string materialName, float alpha) {
		}

		public String CreateMaterialFromFile(String filename) {
			return "";
		}
		//--------------------------------------------------------------- 

		public void UpdateCameraMapControls() {
			// Edge scrolling moves one unit per call while the pointer is at a screen edge. X
			// triggers within 0.001 of either edge, while Y needs the pointer at or beyond 0 or 1.
			if (MousePos.X <= 0.001f) CameraMatrix.Position += Vector3.UnitX;
			if (MousePos.X >= 0.999f) CameraMatrix.Position -= Vector3.UnitX;
			if (MousePos.Y <= 0.000f) CameraMatrix.Position += Vector3.UnitZ;
			if (MousePos.Y >= 1.000f)CameraMatrix.Position -= Vector3.UnitZ;


			// With the middle button held, the camera moves by the ground-plane offset between the
			// current pointer point and CameraLastGroundPos.
			Vector3 MousePosWorld = Instance.ScreenToWorld(Instance.MousePos);
			if (MMouseState) {
				Vector3 moveVector = MousePosWorld - CameraLastGroundPos;
				CameraMatrix.Position += moveVector;
			}



			//------ Scrolling
			
			float ScrollWheelDelta = InputSystem.Instance.CurrentMouseState.ScrollWheelValue - PreviousScrollWheelValue;
			// A wheel change casts a ray through the pointer and sets the zoom velocity along it,
			// opposite to the ray, at a tenth of the delta: a delta of 120 gives speed 12.
			if (ScrollWheelDelta != 0) {
				Vector3 closepoint = new Vector3(MousePos.X * WindowWidth, MousePos.Y * WindowHeight, 0.1f);
				Vector3 farpoint = new Vector3(MousePos.X * WindowWidth, MousePos.Y * WindowHeight, 1.0f);

				Vector3 CloseUnproject = mViewport.Unproject(closepoint, mCamera.Projection, mCamera.View, Matrix.Identity);
				Vector3 FarUnproject = mViewport.Unproject(farpoint, mCamera.Projection, mCamera.View, Matrix.Identity);

				Vector3 ScrollVector = FarUnproject - CloseUnproject;
				ScrollVector.Normalize();
				CameraScrollAccel = -ScrollVector * (ScrollWheelDelta  / 10.0f);
			}
			
			// The velocity is applied only while its squared length is at least 0.1, and only
			// toward the allowed band: upward only while below MIN, downward only while above MAX.
			if (!(CameraScrollAccel.LengthSquared() < .1f)) {
				if (CameraScrollAccel.Y > 0 &&
				    CameraMatrix.Position.Y < MINCAMERAHEIGHT) {
				    CameraMatrix.Position += CameraScrollAccel;				
				}
				if (CameraScrollAccel.Y < 0 &&
				    CameraMatrix.Position.Y > MAXCAMERAHEIGHT) {
				    CameraMatrix.Position += CameraScrollAccel;

				}
				
				// Decays by 10% per call, so a speed of 12 drops below the cutoff (length about
				// 0.32) after about 35 calls.
				CameraScrollAccel *= 0.9f;
				
				// Only the upper height limit is enforced here; the lower one is applied in
				// FastUpdate during battle.
				if (CameraMatrix.Position.Y >= MINCAMERAHEIGHT)
					CameraMatrix.Position = new Vector3(CameraMatrix.Position.X, MINCAMERAHEIGHT, CameraMatrix.Position.Z);
			}

			// Stored after use, so the next call sees only new wheel movement.
			PreviousScrollWheelValue = InputSystem.Instance.CurrentMouseState.ScrollWheelValue;
		}

		public void CamControlUpdate() {
			if (Instance.GetKeyState(Keys.J)) {
				CameraMatrix.Orientation *= Quaternion.CreateFromAxisAngle(Vector3.UnitY, -0.01f);
				CameraHeading -= 0.01f;
			}

			if (Instance.GetKeyState(Keys.L)) {
				CameraMatrix.Orientation *= Quaternion.CreateFromAxisAngle(Vector3.UnitY, 0.01f);
				CameraHeading += 0.01f;
			}

				if (Instance.GetKeyState(Keys.I)) {
						CameraMatrix.Orientation = Quaternion.CreateFromAxisAngle(Vector3.UnitX, -0.01f) * CameraMatrix.Orientation;
				}

				if (Instance.GetKeyState(Keys.K)) {
						CameraMatrix.Orientation = Quaternion.CreateFromAxisAngle(Vector3.UnitX, 0.01f) * CameraMatrix.Orientation;
					}

				if (Instance.GetKeyState(Keys.Q)) {
				    CameraMatrix.Position -= Vector3.Up;
				}

				if (Instance.GetKeyState(Keys.Z)) {
				    CameraMatrix.Position += Vector3.Up;
				}

				if (Instance.GetKeyState(Keys.W)) {
					// W and S move one unit along the heading in the XZ plane; at the starting
					// heading of 1.57, (cos, 0, sin) is about (0, 0, 1).
					Vector3 WDirection = new Vector3((float)Math.Cos(CameraHeading), 0, (float)Math.Sin(CameraHeading));
					CameraMatrix.Position += WDirection;
				}

				if (Instance.GetKeyState(Keys.S)) {
					Vector3 SDirection = new Vector3((float)Math.Cos(CameraHeading), 0, (float)Math.Sin(CameraHeading));
					CameraMatrix.Position -= SDirection; 
				}
				
				if (Instance.GetKeyState(Keys.D)) {
					// D and A use the heading plus 1.57, a quarter turn, for sideways movement.
					Vector3 DDirection = new Vector3((float)Math.Cos(CameraHeading + 1.57f), 0, (float)Math.Sin(CameraHeading + 1.57f));
					CameraMatrix.Position += DDirection;    
				}

				if (Instance.GetKeyState(Keys.A)) {
					Vector3 ADirection = new Vector3((float)Math.Cos(CameraHeading + 1.57f), 0, (float)Math.Sin(CameraHeading + 1.57f));
					CameraMatrix.Position -= ADirection;
				}
		}

		/// <summary>
		/// The counter is static and shared by every caller, so basename "quad" gives quad1 and
		/// then quad2, even after other names were made in between.
		/// </summary>
		public String GetNewName(string basename) {
			NameCounter++;
			return basename + NameCounter.ToString();
		}

		public double GetPitchFromQuaternion(Quaternion q) {
			double qw = q.W;
			double qx = q.X;
			double qy = q.Y;
			double qz = q.Z;

			// Atan2 keeps pitch and roll within -pi to pi.
			return Math.Atan2(2.0 * (qy * qz + qw * qx), qw * qw - qx * qx - qy * qy + qz * qz);
		}

		public double GetYawFromQuaternion(Quaternion q) {
			double qw = q.W;
			double qx = q.X;
			double qy = q.Y;
			double qz = q.Z;

			// Asin keeps yaw within -pi/2 to pi/2; an argument outside -1 to 1, from a quaternion
			// that is not unit length, yields NaN.
			return Math.Asin(-2.0 * (qx * qz - qw * qy));
		}

		public double GetRollFromQuaternion(Quaternion q) {
			double qw = q.W;
			double qx = q.X;
			double qy = q.Y;
			double qz = q.Z;

			return Math.Atan2(2.0 * (qx * qy + qw * qz), qw * qw + qx * qx - qy * qy - qz * qz);
		}

		public bool GetKeyState(Keys key) {

			// Polls the keyboard afresh on each call.
			return Keyboard.GetState().IsKeyDown(key);
		}

		/// <summary>
		/// Unprojects the screen point (window fractions scaled to pixels) at depths 0.1 and 1 to
		/// build a ray, then steps back from the near point by origin.Y / ray.Y along it, which
		/// zeroes Y. The result is the point on the plane Y = 0. Example: origin.Y 140 and ray.Y
		/// -0.7 give a step of 200 along the ray, ending at Y 0. A ray with ray.Y of 0 gives
		/// non-finite coordinates.
		/// </summary>
		public Vector3 ScreenToWorld(Vector2 screenpos) {
			Vector3 close = new Vector3(
				screenpos.X * WindowWidth,
				screenpos.Y * WindowHeight,
				0.1f);

			Vector3 far = new Vector3(
				screenpos.X * WindowWidth,
				screenpos.Y * WindowHeight,
				1);

			Vector3 closeunproject = mViewport.Unproject(close,
									mCamera.Projection,
									mCamera.View,
									Matrix.Identity);

			Vector3 farunproject = mViewport.Unproject(far,
									mCamera.Projection,
									mCamera.View,
									Matrix.Identity);

			Vector3 ray = farunproject - closeunproject;
			ray.Normalize();

			Vector3 origin = closeunproject;

			return (-ray) * (origin.Y / ray.Y) + origin;
		}

		/// <summary>
		/// Divides the projected pixel position by the global screen size to give 0 to 1 fractions,
		/// like MousePos.
		/// </summary>
		public Vector2 WorldToScreen(Vector3 worldpos) {
			Vector3 screenpos = mViewport.Project(worldpos,
						mCamera.Projection,
						mCamera.View,
						Matrix.Identity);

			Vector2 screenpos2 = Vector2.Zero;
			screenpos2.X = screenpos.X / Global.ScreenWidth;
			screenpos2.Y = screenpos.Y / Global.ScreenHeight;
			return screenpos2;
		}

		/// <summary>
		/// Scales fractions to window pixels: (0.5, 0.5) in an 800 by 600 window gives (400, 300).
		/// </summary>
		public Vector2 ScreenRelativeToScreenPixels(Vector2 screenpos) {
			screenpos.X = screenpos.X * WindowWidth;
			screenpos.Y = screenpos.Y * WindowHeight;
			return screenpos;
		}

		public void InitInputSystem() {
			// The cursor goes on layer 20, the last of the 21 layers, whose render queue is 30.
			MouseCursor = Instance.CreateOverlay("Arrows/brush", 0.1f, 0.1f, 0.05f, 0.05f, 20, SpriteBlendMode.AlphaBlend, false);
		}

		/// <summary>
		/// The sprite is placed before MousePos is refreshed from a touch, so it shows the previous
		/// frame's position. The 0.05 lift equals the sprite's height, which puts its bottom edge
		/// at the pointer.
		/// </summary>
		private void UpdateMouseState() {
			MouseCursor.X = MousePos.X;
			MouseCursor.Y = MousePos.Y - 0.05f;

			if (hasMultitouchMouse) {
				MousePos.X = MultitouchMousePos.X + MultitouchOffset.X;
				MousePos.Y = MultitouchMousePos.Y + MultitouchOffset.Y;
			}
		}

		/// <summary>
		/// A held touch takes priority over the mouse position.
		/// </summary>
		public Vector2 getMousePos(int i) {
				if (hasMultitouchMouse) {
					return MultitouchMousePos + MultitouchOffset;
				}
				else {
					return MousePos;
				}
			}

			/// <summary>
			/// Any held touch counts as the left button being down.
			/// </summary>
			public bool getLMouseState() {
				if (hasMultitouchMouse) {
					return true;
				}
				else {
					return LMouseState;
				}
			}

			public bool getRMouseState() {
				return RMouseState;
			}

			public bool getMMouseState() {
				return MMouseState;
			}

		public int UpdateCount {
			get { return tanarecupdatecount; }
		}
		//----------------------------------------------------------------

		public void FastUpdate(GameTime gametime) {

			// In battle the camera is clamped every frame: height to -750 through -150, and X and
			// Z to the map rectangle from ActualMapPosition to ActualMapPosition plus
			// ActualMapSize, with map Y matched against world Z.
			if (CurrentGameState is BattleGameState) {
				if (CameraMatrix.Position.Y > MINCAMERAHEIGHT)CameraMatrix.Position = new Vector3(CameraMatrix.Position.X, MINCAMERAHEIGHT, CameraMatrix.Position.Z);
				if (CameraMatrix.Position.Y < MAXCAMERAHEIGHT)CameraMatrix.Position = new Vector3(CameraMatrix.Position.X, MAXCAMERAHEIGHT, CameraMatrix.Position.Z);

				Vector2 mapstart = World.Instance.Map.ActualMapPosition;
				Vector2 mapend = World.Instance.Map.ActualMapPosition + World.Instance.Map.ActualMapSize;

				if(CameraMatrix.Position.X < mapstart.X)CameraMatrix.Position = new Vector3(mapstart.X, CameraMatrix.Position.Y, CameraMatrix.Position.Z);
				if (CameraMatrix.Position.X > mapend.X) CameraMatrix.Position = new Vector3(mapend.X, CameraMatrix.Position.Y, CameraMatrix.Position.Z);
				if (CameraMatrix.Position.Z < mapstart.Y) CameraMatrix.Position = new Vector3(CameraMatrix.Position.X, CameraMatrix.Position.Y, mapstart.Y);
				if (CameraMatrix.Position.Z > mapend.Y) CameraMatrix.Position = new Vector3(CameraMatrix.Position.X, CameraMatrix.Position.Y, mapend.Y);
			}
			
			// Queued touch events run first, so the pointer, camera and selection all see this
			// frame's touch.
			MultiTouchInput.Update();
			UpdateMouseState();


			Instance.UpdateCameraMapControls();

			// The view is copied after the map controls move the camera, so key moves made in the
			// steps below show only next frame.
			mCamera.View = CameraMatrix.Matrix;

			for (int i = 0; i < Global.PlayerControllerCount; i++) {
				Global.PlayerController[i].FastUpdate(gametime);
			}

			SquadSelect.Update(MousePos);
			CircleSelect.Update(MousePos);

			// Each loop pass spends 0.01 s on one step, with at most 10 steps (0.1 s) per frame.
			// For example, 0.035 s gives 3 steps and leaves 0.005 s; time beyond 0.1 s is carried
			// over and worked off in later frames.
			FrameTime += (float)(gametime.ElapsedGameTime.TotalMilliseconds / 1000.0f);

			for (int i = 0; i < 10; i++ ) {
				if (FrameTime  >= 0.01f) {
					FrameTime -= 0.01f;

					// While paused, the state, the explosions and the update count stop, but the
					// camera keys still work each step.
					if(!Paused) {
						CurrentGameState.Update();
					ExplosionManager.Instance.Update();
					tanarecupdatecount++;
					}
					CamControlUpdate();
				}
			}

			// Graphics update once per frame, however many steps ran.
			CurrentGameState.GraphicsUpdate();
		}
		//----------------------------------------------------------------

		public void TerminateTanarec() {
			ExplosionManager.Instance.Terminate();
			SoundManager.Instance.Terminate();
		}
		//----------------------------------------------------------------

		void InitMultitouch() {
			MultiTouchInput = new MultiTouch(3333);
		}

		void UpdateMultitouchState(Dictionary<int, TUIO.TuioCursor> cursors, TUIO.TuioTime mt_time) {
			// Exactly one cursor acts as a held left button. The first refresh with one cursor
			// presses at its point, later ones only move it, and a refresh with zero or several
			// cursors releases it. Each one-cursor refresh also writes the position to the
			// console.
			if (cursors.Count == 1) {
				foreach (var itr in cursors) {
					MultitouchMousePos.X = itr.Value.getX();
					MultitouchMousePos.Y = itr.Value.getY();
					Console.WriteLine(MultitouchMousePos.X + " " + MultitouchMousePos.Y);
					break;
				}
				// The position is stored first, in MousePos too, so the press handlers, which read
				// MousePos, act at the touch point.
				if (!hasMultitouchMouse) {
					hasMultitouchMouse = true;
					MousePos = MultitouchMousePos + MultitouchOffset;
					CurrentGameState.LButtonDown();
				}
			} else {
				if (hasMultitouchMouse) {
					CurrentGameState.LButtonUp();
					hasMultitouchMouse = false;
				}
			}
		}

		/// <summary>
		/// Touch client listener: cursor events keep a table of live cursors under a lock, and each
		/// refresh queues a copy of that table for the game thread. Object events are ignored.
		/// </summary>
		public class MultiTouch : TUIO.TuioListener {
			TUIO.TuioClient client;
			Dictionary<int, TUIO.TuioCursor> cursors = new Dictionary<int, TUIO.TuioCursor>(32);
			Queue<Action> refreshes = new Queue<Action>();

			public MultiTouch(int port) {
				client = new TUIO.TuioClient(port);
				client.addTuioListener(this);
				client.connect();
			}

			public void terminate() {
				client.removeTuioListener(this);
				client.disconnect();
			}

			#region TUIO.TuioListener Members

			public void addTuioObject(TUIO.TuioObject tobj) { }
			public void updateTuioObject(TUIO.TuioObject tobj) { }
			public void removeTuioObject(TUIO.TuioObject tobj) { }

			/// <summary>
			/// A repeated cursor ID makes Add throw, and updateTuioCursor's indexer throws for an
			/// ID not in the table.
			/// </summary>
			public void addTuioCursor(TUIO.TuioCursor tcur) {
				lock (cursors)
					cursors.Add(tcur.getCursorID(), tcur);
			}

			public void updateTuioCursor(TUIO.TuioCursor tcur) {
				lock (cursors)
					cursors[tcur.getCursorID()].update(tcur);
			}

			public void removeTuioCursor(TUIO.TuioCursor tcur) {
				lock (cursors)
					cursors.Remove(tcur.getCursorID());
			}
			#endregion

			public void refresh(TUIO.TuioTime ftime) {
				// Called on the touch client's receive thread: the cursors as they are now are
				// handed to the game thread, which Update runs them on.
				Dictionary<int, TUIO.TuioCursor> now;
				// A copy is taken so the queued action reads a fixed table while this thread keeps
				// changing the original; the copy still holds the same cursor objects.
				lock (cursors)
					now = new Dictionary<int, TUIO.TuioCursor>(cursors);
				lock (refreshes)
					refreshes.Enqueue(() => Tanarec.Instance.UpdateMultitouchState(now, ftime));
			}

			/// <summary>
			/// Runs on the game thread, each frame, the touch refreshes that arrived since the last.
			/// </summary>
			public void Update() {
				// Actions run while the queue lock is held, so a refresh arriving meanwhile waits
				// until they finish.
				lock (refreshes)
					while (refreshes.Count > 0)
						refreshes.Dequeue()();
			}
		}
		//----------------------------------------------------------------

		public void DestroySceneNode(SceneNode sn) {
		}
		//----------------------------------------------------------------

		void InitBillboardSystem() {
		}
		BillboardSet CreateBillboardSet(string billboardsetname, string materialname, BillboardType type,float width, float height, int poolsize) {
			return null;
		}

		public Billboard CreateBillboard(string materialname, BillboardType type, float width, float height, int poolsize) {
			return null;
		}

		public void DestroyBillboard(Billboard billboard) {
		}
		//---------------------------------------------------------------
		
		public GraphicsQuad CreateGraphicsQuad(string quadname) {
			return new GraphicsQuad(quadname);
		}

		public GraphicsQuad CreateGraphicsQuad(string quadname, float width, float height, int renderqueue) {
			return new GraphicsQuad(quadname, width, height, renderqueue);
		}

		public void DestroyGraphicsQuad(GraphicsQuad quad) {
			quad.Destroy();
		}
		//---------------------------------------------------------------


		#region Network Functions
		public void NetworkInit() { // has to be called once and only once before doing anything network-related.
			// Only create and join check allowNetwork; end, update and send go to the plugin
			// either way.
			if(net.Init())
				allowNetwork = true;
		}

		public bool hasActiveSession() {
			return net.hasActiveSession();
		}

		public bool NetworkCreate() {
			if(!allowNetwork)
				return false;

			// The creating side takes mouse player index 0 and shows that it is waiting for a
			// peer.
			if(net.SessionCreate()) {
				NetworkStatus.Text = "Awaiting connection";
				NetworkStatus.Show();
				Global.MouseUsingPlayer = 0;
				return true;
			}

			return false;
		}

		public bool NetworkEnd() {
			return net.SessionEnd();
		}

		public bool NetworkJoin() {
			if(!allowNetwork)
				return false;

			// The joining side takes mouse player index 1.
			if(net.SessionJoin()) {
				NetworkStatus.Text = "Connected";
				NetworkStatus.Show();
				Global.MouseUsingPlayer = 1;
				return true;
			} else {
				return false;
			}
		}

		public void NetworkUpdate() {
			net.Update();
		}

		public void NetworkSend(MemoryStream packet, bool reliable) {
			net.Send(packet, reliable);
		}

		public void NetworkRecv(Stream packet) {
			NetworkHandler.ReceivePacket(packet);
		}

		/// <summary>
		/// Peer join and leave notices go to NetworkHandler first and then update the status text.
		/// </summary>
		public void Network_GamerJoined() {
			NetworkHandler.GamerJoined();
			NetworkStatus.Text = "Connected";
			NetworkStatus.Show();
		}

		public void Network_GamerLeft() {
			NetworkHandler.GamerLeft();
			NetworkStatus.Text = "Disconnected";
			NetworkStatus.Show();
		}
		#endregion

		//---------------------------------------------------------------

		void InitArrowSystem() {
		}

		public void CreateArrow(int type, float width, float height, float duration) {
		}

		void DestroyArrow() {
		}
		//---------------------------------------------------------------


	}
	//---------------------------------------------------------------

}
