using System;
using System.Collections.Generic;

namespace TUIO
{
    /**
     * The TuioContainer defines common features shared by  all TuioCursor and TuioObject classes.
        * It contains common informatio about the current state of the TuioContainer instance.
        * Furthermore this class can also be used as a base class for more complex TuoContainer implementations
        */
    abstract public class TuioContainer : TuioPoint
    {
        /// <summary>
        /// Track states. The update overloads pick 1 to 3 from the sign of the acceleration; remove
        /// sets 4.
        /// </summary>
        public const int TUIO_ADDED = 0;
        public const int TUIO_ACCELERATING = 1;
        public const int TUIO_DECELERATING = 2;
        public const int TUIO_STOPPED = 3;
        public const int TUIO_REMOVED = 4;

        /**
            * The session ID is automatically assigned by the TuioManager as a unique identifier for a TuioCursor or TuioObject. Common implementations use these fields as respectively  to the tag number or the finger ID, but the only criteria for this field is uniqueness for this object type.
        */
        protected Int64 session_id;
        protected float x_speed = 0.0f;
        protected float y_speed = 0.0f;
        protected float motion_speed = 0.0f;
        protected float motion_accel = 0.0f;
        /// <summary>
        /// Every update call appends one point, and this class removes none.
        /// </summary>
        protected List<TuioPoint> path;
        protected int state;

        /**
            * Takes a TuioTime argument and assigns it along with the provided
            * Session ID, X and Y coordinate to the newly created TuioContainer.
            *
            * @param	ttime	the TuioTime to assign to the newly created TuioContainer
            * @param	si		the Session ID to assign to the newly created TuioContainer
            * @param	xp		the X coordinate to assign to the newly created TuioContainer
            * @param	yp		the Y coordinate to assign to the newly created TuioContainer
            */
        public TuioContainer(TuioTime ttime, long si, float xp, float yp) : base(ttime, xp, yp)
        {
            session_id = si;

            path = new List<TuioPoint>();
            // Seeding the path with the start point keeps it from ever being empty, so update can
            // always read its last entry.
            path.Add(new TuioPoint(currentTime, xpos, ypos));

            state = TUIO_ADDED;
        }

        /**
            * Takes the Session ID, X and Y coordinate as an argument and assigns the current time to the newly created TuioContainer.
            * @param	si		the Session ID to assign to the newly created TuioContainer
            * @param	xp		the X coordinate to assign to the newly created TuioContainer
            * @param	yp		the Y coordinate to assign to the newly created TuioContainer
        */
        public TuioContainer(long si, float xp, float yp) : base(xp, yp)
        {
            session_id = si;

            path = new List<TuioPoint>();
            path.Add(new TuioPoint(currentTime, xpos, ypos));

            state = TUIO_ADDED;
        }


        /**
                * Takes a TuioContainer as an argument and assigns it's Session ID,
                * X and Y coordinate to the newly created TuioContainer.
                *
                * @param	tcon	the TuioContainer to assign this TuioContainer to
                */
        public TuioContainer(TuioContainer tcon) : base(tcon)
        {
            session_id = tcon.getSessionID();

            path = new List<TuioPoint>();
            path.Add(new TuioPoint(currentTime, xpos, ypos));

            state = TUIO_ADDED;
        }

        /**
        * Assigns the provided TuioTime argument and the X an Y coordinate
        * to this TuioContainer. Furthermore the speed and accelertation values
        * are calculated from the previous assignment.
        *
        * @param	ttime	the TuioTime to assign to this TuioContainer
        * @param	xp		the X coordinate to assign to this TuioContainer
        * @param	yp		the Y coordinate to assign to this TuioContainer
        */
        public void update(TuioTime ttime, float xp, float yp)
        {
            // Speeds come from the last path point, not from the previous call's values. Example:
            // last point (0.2, 0.3) at 1000 ms and new (0.5, 0.7) at 1500 ms give dt 0.5 s,
            // x_speed 0.6, y_speed 0.8, motion_speed 1.0; from a previous speed of 0.5 the
            // acceleration is 1.0.
            TuioPoint lastPoint = path[path.Count - 1];
            base.update(ttime, xp, yp);
            TuioTime diffTime = currentTime - lastPoint.getTuioTime();
            // If ttime equals the last point's time, dt is 0 and the float divisions yield
            // infinity or NaN instead of throwing; a NaN acceleration leaves the state at STOPPED.
            float dt = diffTime.getTotalMilliseconds() / 1000.0f;
            float dx = xpos - lastPoint.getX();
            float dy = ypos - lastPoint.getY();
            float dist = (float)Math.Sqrt(dx * dx + dy * dy);

            float last_motion_speed = motion_speed;
            x_speed = dx / dt;
            y_speed = dy / dt;
            motion_speed = dist / dt;
            motion_accel = (motion_speed - last_motion_speed) / dt;
            path.Add(new TuioPoint(currentTime, xpos, ypos));

            // Exactly zero acceleration counts as STOPPED even at a constant nonzero speed, and
            // isMoving then returns false.
            if (motion_accel > 0)
                state = TUIO_ACCELERATING;
            else if (motion_accel < 0)
                state = TUIO_DECELERATING;
            else
                state = TUIO_STOPPED;
        }

        /**
       * Assigns the current TuioTime to this TuioContainer after it stopped,
       * keeping its current X and Y coordinate.
       *
       *	@param	ttime	the current TuioTime
       */
        public void stop(TuioTime ttime)
        {
            // Repeats the current position, so speed drops to 0; the state becomes DECELERATING
            // unless the speed was already 0, which gives STOPPED.
            update(ttime, xpos, ypos);
        }

        /**
         * Assigns the provided TuioTime argument and the X an Y coordinate as well as the
         * X and Y velocity and the motion acceleration to this TuioContainer.
         *
         * @param	ttime	the TuioTime to assign to this TuioContainer
         * @param	xp		the X coordinate to assign to this TuioContainer
         * @param	yp		the Y coordinate to assign to this TuioContainer
         * @param	xs		the X velocity to assign to this TuioContainer
         * @param	ys		the Y velocity to assign to this TuioContainer
         * @param	ma		the motion aceleration to assign to this TuioContainer
         */
        public void update(TuioTime ttime, float xp, float yp, float xs, float ys, float ma)
        {
            base.update(ttime, xp, yp);

            x_speed = xs;
            y_speed = ys;
            // Speed comes from the given components, e.g. xs 0.6 and ys 0.8 give 1.0; no time
            // difference enters here.
            motion_speed = (float)Math.Sqrt(x_speed * x_speed + y_speed * y_speed);
            motion_accel = ma;
            path.Add(new TuioPoint(currentTime, xpos, ypos));

            if (motion_accel > 0)
                state = TUIO_ACCELERATING;
            else if (motion_accel < 0)
                state = TUIO_DECELERATING;
            else
                state = TUIO_STOPPED;
        }


        /**
         * Assigns the X an Y coordinate as well as the
         * X and Y velocity and the motion acceleration to this TuioContainer.
         *
         * @param	xp		the X coordinate to assign to this TuioContainer
         * @param	yp		the Y coordinate to assign to this TuioContainer
         * @param	xs		the X velocity to assign to this TuioContainer
         * @param	ys		the Y velocity to assign to this TuioContainer
         * @param	ma		the motion aceleration to assign to this TuioContainer
         */
        public void update(float xp, float yp, float xs, float ys, float ma)
        {
            // The appended point is stamped with whatever currentTime holds after this call.
            update(xp, yp);

            x_speed = xs;
            y_speed = ys;
            motion_speed = (float)Math.Sqrt(x_speed * x_speed + y_speed * y_speed);
            motion_accel = ma;
            path.Add(new TuioPoint(currentTime, xpos, ypos));

            if (motion_accel > 0)
                state = TUIO_ACCELERATING;
            else if (motion_accel < 0)
                state = TUIO_DECELERATING;
            else
                state = TUIO_STOPPED;
        }

        /**
        * Takes a TuioContainer as argument and assigns its X and Y coordinate,
        * as well as its X and Y velocity and acceleration to this TuioContainer.
        * The time stamp object of the provided TuioContainer argument is ignored.
        *
        * @param	tcon	the TuioPoint to assign
        */
        public void update(TuioContainer tcon)
        {
            // The time of tcon is not copied; the path point carries this container's currentTime.
            update(tcon.getX(), tcon.getY());

            x_speed = tcon.getXSpeed();
            y_speed = tcon.getYSpeed();
            motion_speed = (float)Math.Sqrt(x_speed * x_speed + y_speed * y_speed);
            motion_accel = tcon.getMotionAccel();
            path.Add(new TuioPoint(currentTime, xpos, ypos));

            if (motion_accel > 0)
                state = TUIO_ACCELERATING;
            else if (motion_accel < 0)
                state = TUIO_DECELERATING;
            else
                state = TUIO_STOPPED;
        }

        /**
        * Assigns the provided current TuioTime value to the state and the time stamp object of
        * this TuioContainer to mark it as removed. No further update message can be expected.
        *
        * @param	ttime	the current TuioTime
        */
        public void remove(TuioTime ttime)
        {
            // Position, speeds and path stay as they were; only time and state change.
            currentTime = ttime;
            state = TUIO_REMOVED;
        }

        /**
        * Returns the Session ID of this TuioContainer
        * @return the Session ID of this TuioContainer
        */
        public Int64 getSessionID()
        {
            return session_id;
        }

        /**
        * Returns the X velocity of this TuioContainer
        * @return the X velocity of this TuioContainer
        */
        public float getXSpeed()
        {
            return x_speed;
        }

        /**
        * Returns the Y velocity of this TuioContainer
        * @return the Y velocity of this TuioContainer
        */
        public float getYSpeed()
        {
            return y_speed;
        }

        /**
    * Returns the position of this TuioContainer
    * @return the TuioPoint representing the position of this TuioContainer
    */
        public TuioPoint getPosition()
        {
            // A new point on each call, so changing it does not move the container.
            return new TuioPoint(xpos, ypos);
        }

        /**
    * Returns the path of this TuioContainer
    * @return the path of this TuioContainer
    */
        public List<TuioPoint> getPath()
        {
            // Returns the live list, not a copy: changes made by the caller alter this container's
            // path.
            return path;
        }

        /**
        * Returns the motion speed of this TuioContainer
        * @return the motion speed of this TuioContainer
        */
        public float getMotionSpeed()
        {
            return motion_speed;
        }

        /**
        * Returns the motion acceleration of this TuioContainer
        * @return the motion acceleration of this TuioContainer
        */
        public float getMotionAccel()
        {
            return motion_accel;
        }

        /**
        * Returns the TUIO track state of this TuioContainer
        * @return the TUIO track state of this TuioContainer 
        */
        public int getTuioState()
        {
            return state;
        }

        /**
    * Returns true if this TuioContainer is moving
    * @return true if this TuioContainer is moving
    */
        public bool isMoving()
        {
            // ADDED, STOPPED and REMOVED all count as not moving.
            if ((state == TUIO_ACCELERATING) || (state == TUIO_DECELERATING)) return true;
            else return false;
        }
    }
}
