// Stand-in for the TUIO client library's data types as src/TUIO/TuioContainer.cs and src/Tanarec.cs use them:
// TuioTime (milliseconds since this session started), TuioPoint (a position stamped with a time), TuioCursor (a
// finger with its cursor id), TuioObject (named by the listener only; tagged objects are never reported) and the
// TuioListener interface. Not done: angles, distances, object and blob profiles, microsecond times.
using System.Diagnostics;

namespace TUIO
{
	/// <summary>A time in whole milliseconds since this program's TUIO session started.</summary>
	public class TuioTime
	{
		static readonly Stopwatch session = Stopwatch.StartNew();
		readonly long milliseconds;

		public TuioTime(long milliseconds) { this.milliseconds = milliseconds; }

		public long getTotalMilliseconds() { return milliseconds; }

		public static TuioTime operator -(TuioTime a, TuioTime b) { return new TuioTime(a.milliseconds - b.milliseconds); }

		/// <summary>The time now.</summary>
		public static TuioTime getSessionTime() { return new TuioTime(session.ElapsedMilliseconds); }
	}

	/// <summary>A normalised position (0..1 across the surface) and the time it was set.</summary>
	public class TuioPoint
	{
		protected float xpos;
		protected float ypos;
		protected TuioTime currentTime;

		public TuioPoint(TuioTime ttime, float xp, float yp)
		{
			currentTime = ttime;
			xpos = xp;
			ypos = yp;
		}

		/// <summary>Stamped with the session time now.</summary>
		public TuioPoint(float xp, float yp) : this(TuioTime.getSessionTime(), xp, yp) { }

		public TuioPoint(TuioPoint tpoint) : this(tpoint.currentTime, tpoint.xpos, tpoint.ypos) { }

		public void update(TuioTime ttime, float xp, float yp)
		{
			currentTime = ttime;
			xpos = xp;
			ypos = yp;
		}

		/// <summary>Moves the point and keeps its time.</summary>
		public void update(float xp, float yp)
		{
			xpos = xp;
			ypos = yp;
		}

		public float getX() { return xpos; }
		public float getY() { return ypos; }
		public TuioTime getTuioTime() { return currentTime; }
	}

	/// <summary>A finger on the surface; its cursor id is the lowest one free when it appeared.</summary>
	public class TuioCursor : TuioContainer
	{
		protected int cursor_id;

		public TuioCursor(TuioTime ttime, long si, int ci, float xp, float yp) : base(ttime, si, xp, yp)
		{
			cursor_id = ci;
		}

		public int getCursorID() { return cursor_id; }
	}

	/// <summary>A tagged object; this client never reports any.</summary>
	public class TuioObject
	{
	}

	public interface TuioListener
	{
		void addTuioObject(TuioObject tobj);
		void updateTuioObject(TuioObject tobj);
		void removeTuioObject(TuioObject tobj);
		void addTuioCursor(TuioCursor tcur);
		void updateTuioCursor(TuioCursor tcur);
		void removeTuioCursor(TuioCursor tcur);
		void refresh(TuioTime ftime);
	}
}
