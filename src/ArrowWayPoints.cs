/*
 * Draws a flat arrow-shaped ribbon along a smoothed path through the positions given to AddPoint.
 * Each accepted point goes into wayPoints and triggers UpdatePoints. UpdatePoints slides a
 * four-point window over the points, has bsp evaluate one cubic B-spline segment per window into
 * splinex and spliney, and queues the samples in BSPwayPoints at height zero. UpdateBSPPoints
 * turns those samples into a strip of textured quads in the ManualObject, mapping the last ten
 * units of length to the arrow-head half of the texture. RemoveBSPPoints trims samples from the
 * front near a given position and redraws, so the drawn arrow shortens from its start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MIRELIX
{
    public class ArrowWayPoints
    {
        /// <summary>
        /// Half the ribbon width in world units. Each side of the strip is offset this far from the
        /// path, so the strip is 10 wide.
        /// </summary>
        private const float arrowwidth = 5;
        /// <summary>
        /// Length in world units at the end of the path that receives the arrow-head half of the
        /// texture, where V runs from 0.5 to 1.
        /// </summary>
        private const float ArrowHeadRealLength = 10;
        private const float ArrowTailLength = 0.5f;
        /// <summary>
        /// Control points in the order they were added. Only AddPoint adds to this queue, and only
        /// Clear and RemovePoint take points away.
        /// </summary>
        public Queue<Vector3> wayPoints;
        public ManualObject manualobject;
        public string ArrowMaterialName;
        /// <summary>
        /// Vector3.Zero here means no point has been accepted yet, so AddPoint skips its range
        /// check. A point added exactly at the origin also leaves the next point unchecked.
        /// </summary>
        private Vector3 LastPoint;
        private Vector3 p1;
        private Vector3 p2;
        private Vector3 p3;
        private Vector3 p4;
        /// <summary>
        /// type picks the material: 0 for blue, 1 for red, 2 for circling.
        /// </summary>
        public ArrowWayPoints(int type)
        {
            wayPoints = new Queue<Vector3>();

            // The materials are static, so only the first instance loads them and every later
            // instance reuses the same objects.
            if (BlueArrowMaterial == null)
                BlueArrowMaterial = new Material(Tanarec.Instance.Content, "Arrows/bluearrow1fx");

            if (RedArrowMaterial == null)
                RedArrowMaterial = new Material(Tanarec.Instance.Content, "Arrows/redarrow1fx");

            if (CirclingArrowMaterial == null)
                CirclingArrowMaterial = new Material(Tanarec.Instance.Content, "Arrows/circling");

            if (type == 0)
                manualobject = new ManualObject(Global.GraphicsDevice, BlueArrowMaterial, 10000);
            else if (type == 1)
                manualobject = new ManualObject(Global.GraphicsDevice, RedArrowMaterial, 10000);
            else if (type == 2)
                manualobject = new ManualObject(Global.GraphicsDevice, CirclingArrowMaterial, 10000);

            LastPoint = Vector3.Zero;
        }

        /// <summary>
        /// Calls Begin on the ManualObject before dropping it. Afterwards AddPoint, Clear and the
        /// update methods would reach the null manualobject, so they must not be called on this
        /// instance again.
        /// </summary>
        public void Terminate()
        {
            manualobject.Begin();
            manualobject = null;
            wayPoints.Clear();
        }

        /// <summary>
        /// Returns the oldest accepted point. Queue.Peek throws InvalidOperationException when the
        /// queue is empty.
        /// </summary>
        public Vector3 GetFirstPoint()
        {
            return wayPoints.Peek();
        }

        /// <summary>
        /// Once a previous point is recorded, a position for which Cleanbox.InRange(pos, LastPoint,
        /// 1000f) is false is dropped silently and nothing is redrawn.
        /// </summary>
        public void AddPoint(Vector3 pos)
        {
            if (LastPoint != Vector3.Zero)
            {
                if (!Cleanbox.InRange(pos, LastPoint, 1000f))
                    return;
            }
            wayPoints.Enqueue(pos);
            LastPoint = pos;
            UpdatePoints();
        }

        public void Clear()
        {
            wayPoints.Clear();
            UpdatePoints();
        }

        /// <summary>
        /// Drops the oldest control point without calling UpdatePoints, so the drawn arrow keeps
        /// showing that point until the next rebuild.
        /// </summary>
        public void RemovePoint()
        {
            if (wayPoints.Count == 0) return;
            wayPoints.Dequeue();
        }

        //make besier spline with the waypoints as 4 control points
        public double[] splinex = new double[1001];
        /// <summary>
        /// splinex and spliney hold the X and Z samples of the last segment bsp evaluated, and each
        /// call overwrites them. With 1001 entries, divisions up to 1001 fit.
        /// </summary>
        public double[] spliney = new double[1001];
        /// <summary>
        /// Sampled path points, front first. UpdatePoints rebuilds them and RemoveBSPPoints trims
        /// them.
        /// </summary>
        private Queue<Vector3> BSPwayPoints = new Queue<Vector3>();
        private static Material BlueArrowMaterial = null;
        private static Material RedArrowMaterial = null;
        private static Material CirclingArrowMaterial = null;
        /// <summary>
        /// Evaluates one uniform cubic B-spline segment over p1..p4 in the XZ plane, ignoring Y,
        /// and writes samples at t = j/divisions for j from 0 to divisions-1. t = 1 is left to the
        /// next window, which starts there. The curve starts at (p1 + 4 p2 + p3)/6, not at p1.
        /// Example with X values 0, 6, 12, 18: c0 = 0, c1 = 0, c2 = 6 and c3 = 6, so x = 6 + 6t
        /// runs from p2 towards p3.
        /// </summary>
        public void bsp(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4, int divisions)
        {
            double[] cx = new double[4 + 1];
            double[] cy = new double[4 + 1];
            cx[0] = (-p1.X + 3 * p2.X + -3 * p3.X + p4.X) / 6d;
            cx[1] = (3 * p1.X + -6 * p2.X + 3 * p3.X) / 6d;
            cx[2] = (-3 * p1.X + 3 * p3.X) / 6d;
            cx[3] = (p1.X + 4 * p2.X + p3.X) / 6d;
            cy[0] = (-p1.Z + 3 * p2.Z + -3 * p3.Z + p4.Z) / 6d;
            cy[1] = (3 * p1.Z + -6 * p2.Z + 3 * p3.Z) / 6d;
            cy[2] = (-3 * p1.Z + 3 * p3.Z) / 6d;
            cy[3] = (p1.Z + 4 * p2.Z + p3.Z) / 6d;

            splinex[0] = cx[3];
            spliney[0] = cy[3];

            // When divisions is 0 or 1, only index 0 is written.
            for (int j = 1; j <= divisions - 1; j++)
            {
                float t = Convert.ToSingle(j) / Convert.ToSingle(divisions);
                // Horner form of c0 t^3 + c1 t^2 + c2 t + c3, with t in single precision.
                splinex[j] = ((cx[2] + t * (cx[1] + t * cx[0])) * t) + cx[3];
                spliney[j] = ((cy[2] + t * (cy[1] + t * cy[0])) * t) + cy[3];
            }
        }

        /// <summary>
        /// Rebuilds BSPwayPoints from scratch out of wayPoints and then redraws, so any trimming
        /// done by RemoveBSPPoints is lost.
        /// </summary>
        public void UpdatePoints()
        {
            // Four copies of the last point are appended to a copy of the queue, so the path
            // reaches its end point; the queue itself keeps only the points that were added.
            Vector3[] tempwayPoints = wayPoints.ToArray();

            if (tempwayPoints.Length > 1)
            {
                Vector3 last = tempwayPoints[tempwayPoints.Length - 1];
                tempwayPoints = tempwayPoints.Concat(new Vector3[] { last, last, last, last }).ToArray();
            }

            BSPwayPoints.Clear();

            // A single added point is not padded, so the array stays at length 1 and the arrow is
            // hidden.
            if (tempwayPoints.Length < 2) // must have at least two waypoints
            {
                manualobject.Visible = false;
                return;
            }

            //Handle the case where there are fewer than four waypoints, it doesn't reduce to a BSpline, so we need at least 4 points 
            //to work with, the 1st and last are the 2 original points. others shall be added by dividing the original points into 4
            if (tempwayPoints.Length < 4)
            {
                //interpolate some more
                Vector3 starting_point = tempwayPoints[0];
                Vector3 ending_point = tempwayPoints[1];
                Vector3 difference = (ending_point - starting_point) / 4;
                tempwayPoints = new Vector3[4];
                for (int i = 0; i < 4; i++)
                    tempwayPoints[i] = starting_point + difference * i;
            }

            // With n added points the padded array has n+4 entries, giving windows that start at 0
            // to n-1. Example with A = (0,0,0) and B = (12,0,0): window (A,B,B,B) gets 12 samples
            // of x = 2t^3 - 6t^2 + 6t + 10, starting at x = 10 and heading to 12. Window (B,B,B,B)
            // has a zero first step and adds no samples.
            for (int i = 0; i < tempwayPoints.Length - 4; i++)
            {
                p1 = tempwayPoints[i];
                p2 = tempwayPoints[i + 1];
                p3 = tempwayPoints[i + 2];
                p4 = tempwayPoints[i + 3];

                // The XZ distance from p1 to p2 sets the sample count, about one sample per world
                // unit. Convert.ToInt32 rounds half to even, so 2.5 gives 2.
                double hypotenuse = Math.Sqrt(Math.Pow(p2.X - p1.X, 2) + Math.Pow(p2.Z - p1.Z, 2));

                int num_of_way_points = Convert.ToInt32(hypotenuse);
                bsp(p1, p2, p3, p4, num_of_way_points);

                for (int j = 0; j <= num_of_way_points - 1; j++)
                {
                    BSPwayPoints.Enqueue(new Vector3((float)splinex[j], 0, (float)spliney[j]));
                }
            }
            UpdateBSPPoints();
        }

        /// <summary>
        /// Dequeues front samples lying within 5 units of pos, meaning a squared distance under 25.
        /// A sample farther away is not removed, so the same front sample is tested again until
        /// loop_count passes 5. Trimming therefore stops at the first far sample. The mesh is
        /// rebuilt only if something was removed.
        /// </summary>
        public void RemoveBSPPoints(Vector3 pos)
        {
            Vector3 point;
            bool pointremoved = false;

            int loop_count = 0;

            while (BSPwayPoints.Count > 0)
            {
                point = BSPwayPoints.Peek();
                Vector3 diff = point - pos;
                if (diff.LengthSquared() < 25)
                {
                    BSPwayPoints.Dequeue();
                    pointremoved = true;
                }
                else
                {
                    loop_count++;
                    if (loop_count > 5) break;
                }
            }

            if (pointremoved)
            {
                UpdateBSPPoints();
            }
        }

        /// <summary>
        /// Builds the ribbon: each pair of neighbouring samples yields four vertices and one quad,
        /// with edges offset by arrowwidth on either side of the path. U is 0 on one side and 1 on
        /// the other, and V follows distance along the path.
        /// </summary>
        public void UpdateBSPPoints()
        {
            Vector3[] tempwayPoints = BSPwayPoints.ToArray();
            float[] length = new float[tempwayPoints.Length]; //length per segment
            float totallength = 0;
            // length[i] is the distance from sample i to sample i+1. The last entry stays 0.
            for (int i = 0; i < tempwayPoints.Length - 1; i++)
            {
                length[i] = (tempwayPoints[i] - tempwayPoints[i + 1]).Length();
                totallength += length[i];
            }

            // Fewer than three samples hides the arrow instead of drawing it.
            if (tempwayPoints.Length < 3) // must have at least three waypoints
            {
                manualobject.Visible = false;
                return;
            }
            if (!manualobject.Visible)
                manualobject.Visible = true;
            manualobject.Begin();

            Vector3 vector = tempwayPoints[1] - tempwayPoints[0];
            Vector3 normalhalfwidth = vector;
            normalhalfwidth.Normalize();
            normalhalfwidth *= arrowwidth;

            // Swapping X and Z and negating the new X turns the direction (x, z) into the
            // perpendicular (-z, x), already scaled to arrowwidth.
            float t = normalhalfwidth.X;
            normalhalfwidth.X = -normalhalfwidth.Z;
            normalhalfwidth.Z = t;

            // point1 and point2 are the start edge of the next quad. Each pass resets them to the
            // end edge of the quad just drawn, so neighbouring quads share corners.
            Vector3 point1 = tempwayPoints[0] + normalhalfwidth;
            Vector3 point2 = tempwayPoints[0] - normalhalfwidth;

            float currentlength = 0;
            ushort point_num = 0;
            for (point_num = 0; point_num < tempwayPoints.Length - 1; point_num++)
            {
                vector = tempwayPoints[point_num + 1] - tempwayPoints[point_num];

                normalhalfwidth = vector;
                normalhalfwidth.Normalize();
                normalhalfwidth *= arrowwidth;

                t = normalhalfwidth.X;
                normalhalfwidth.X = -normalhalfwidth.Z;
                normalhalfwidth.Z = t;
                manualobject.Position(point1);
                float temptexy;
                float temptexy2;
                // Paths longer than 15 units split the texture. The tail, all but the last
                // ArrowHeadRealLength, maps V from 0 to 0.5, and the head maps 0.5 to 1. Shorter
                // paths stretch V from 0 to 1 over the whole length. The half used is chosen from
                // where the segment starts. Example with a total of 40: the head begins at 30, a
                // segment from 20 to 22 gets V 0.333 to 0.367, and one from 32 to 34 gets 0.6 to
                // 0.7.
                if (totallength > 15)
                {
                    if (currentlength > totallength - ArrowHeadRealLength)
                    {
                        float texycur = currentlength - (totallength - ArrowHeadRealLength);
                        temptexy = texycur / ArrowHeadRealLength * 0.5f + 0.5f; //texy rises from 0.5 to 1 as currentlength goes from tlength-ArrowHeadLength to tlength
                        texycur += length[point_num];
                        temptexy2 = texycur / ArrowHeadRealLength * 0.5f + 0.5f;
                        currentlength += length[point_num];
                    }
                    else
                    {
                        temptexy = currentlength / (totallength - ArrowHeadRealLength) * 0.5f;//texy increases from 0 to 0.5 as currentlength increases from 0 to tlength-ArrowHeadLength
                        currentlength += length[point_num];
                        temptexy2 = currentlength / (totallength - ArrowHeadRealLength) * 0.5f;
                    }
                }
                else
                {
                    temptexy = currentlength / totallength;//texy increases from 0 to 1 as currentlength increases from 0 to totallength
                    currentlength += length[point_num];
                    temptexy2 = currentlength / totallength;
                }
                manualobject.TextureCoord(0, temptexy);
                manualobject.Position(point2);
                manualobject.TextureCoord(1, temptexy);
                manualobject.Position(tempwayPoints[point_num + 1] - normalhalfwidth);
                manualobject.TextureCoord(1, temptexy2);
                manualobject.Position(tempwayPoints[point_num + 1] + normalhalfwidth);
                manualobject.TextureCoord(0, temptexy2);
                point1 = tempwayPoints[point_num + 1] + normalhalfwidth;
                point2 = tempwayPoints[point_num + 1] - normalhalfwidth;
                // Quad k uses vertex indices 4k to 4k+3 in reverse order, matching the four
                // Position calls above. The indices are ushort.
                manualobject.Quad((ushort)(3 + point_num * 4), (ushort)(2 + point_num * 4), (ushort)(1 + point_num * 4), (ushort)(point_num * 4));
            }
            manualobject.End();
        }
    }
}
