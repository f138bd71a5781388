/*
 * Plays sprite-sheet explosions: each live explosion is a GraphicsQuad whose UV rectangle steps
 * through the frames of a texture laid out as a grid. ExplosionManager is a single shared instance
 * whose Init registers the sets, and a set's index in ExplosionSets is the type passed to
 * CreateExplosion. Its Update advances every set on each call. A set moves its explosions forward
 * one frame only on updates where Tanarec.Instance.UpdateCount is a multiple of
 * time_between_frames. Explosions that pass their last frame are collected in a second list and
 * removed after the loop, because a LinkedList cannot be changed while foreach walks it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MIRELIX
{
    public class Explosion
    {
        /// <summary>
        /// Quad owned by this explosion. ExplosionSet destroys it through Tanarec when the
        /// explosion ends or the set terminates.
        /// </summary>
        public GraphicsQuad billboard;
        /// <summary>
        /// Index of the next frame Update will show, counting up from 0.
        /// </summary>
        public int FrameNo = 0;
    }

    public class ExplosionSet
    {
        public int width_in_frames;
        public int height_in_frames;
        public int time_between_frames;
        public int number_of_frames;
        public float frame_width;
        public float frame_height;
        public float frame_width_as_percentage_of_texture;
        public float frame_height_as_percentage_of_texture;

        private string materialName_;

        private LinkedList<Explosion> ExplosionList = new LinkedList<Explosion>();
        private LinkedList<Explosion> ExplosionsToRemoveList = new LinkedList<Explosion>();

        /// <summary>
        /// width_in_frames and height_in_frames give the grid of frames in the texture. frame_width
        /// and frame_height are the quad size at scale 1.
        /// </summary>
        public void Init(string materialName, int width_in_frames, int height_in_frames, int time_between_frames, int number_of_frames, float frame_width, float frame_height)
        {
            this.materialName_ = materialName;
            this.width_in_frames = width_in_frames;
            this.height_in_frames = height_in_frames;
            this.frame_width = frame_width; 
            this.frame_height = frame_height;
            this.time_between_frames = time_between_frames; 
            this.number_of_frames = number_of_frames;

            frame_width_as_percentage_of_texture = 1.0f / width_in_frames;
            frame_height_as_percentage_of_texture = 1.0f / height_in_frames;
        }

        public void Update()
        {
            // time_between_frames must be nonzero. With a value of 3, frames advance on every
            // third update count.
            if (Tanarec.Instance.UpdateCount % time_between_frames != 0) return;

            foreach (Explosion explosion in ExplosionList)
            {
                // Frames run left to right, then row by row. Example with 7 columns and 4 rows:
                // FrameNo 9 gives u = 2/7 and v = 1/4, and the rectangle spans one cell to (u +
                // 1/7, v + 1/4).
                float u = (float)(explosion.FrameNo % width_in_frames) / width_in_frames;
                float v = (float)(Math.Floor((float)explosion.FrameNo / width_in_frames))/height_in_frames;
                explosion.billboard.SetUV(new Vector4(u, v, u + frame_width_as_percentage_of_texture, v + frame_height_as_percentage_of_texture));
                // The UV just set is for the frame before the increment. When the increment
                // reaches number_of_frames, the explosion is queued and removed in this same call.
                explosion.FrameNo += 1;
                if (explosion.FrameNo >= number_of_frames)
                {
                    ExplosionsToRemoveList.AddLast(explosion);
                }
            }
            if (ExplosionsToRemoveList.Count > 0)
            {
                foreach (Explosion explosion in ExplosionsToRemoveList)
                {
                    Tanarec.Instance.DestroyGraphicsQuad(explosion.billboard);
                    ExplosionList.Remove(explosion);
                }
                ExplosionsToRemoveList.Clear();
            }
        }

        public void Terminate()
        {
            foreach (Explosion explosion in ExplosionList)
            {
                Tanarec.Instance.DestroyGraphicsQuad(explosion.billboard);
            }
            ExplosionList.Clear();
        }

        /// <summary>
        /// type is not read here, because the manager has already used it to choose this set. size
        /// scales the frame size, so 0.5 on a 120 by 80 frame gives a 60 by 40 quad. The explosion
        /// starts on frame 0.
        /// </summary>
        public void CreateExplosion(int type, Vector3 position, float size)
        {
            Explosion explosion = new Explosion();
            explosion.billboard = Tanarec.Instance.CreateGraphicsQuad(materialName_);
            explosion.billboard.Width = frame_width * size;
            explosion.billboard.Height = frame_height * size;
            explosion.billboard.Position = position;
            explosion.billboard.SetUV(new Vector4(0, 0, frame_width_as_percentage_of_texture, frame_height_as_percentage_of_texture));
            ExplosionList.AddLast(explosion);
        }
    }

    public class ExplosionManager
    {
        private static readonly ExplosionManager instance = new ExplosionManager();

        public List<ExplosionSet> ExplosionSets = new List<ExplosionSet>();

        private ExplosionManager()
        {
        }

        public static ExplosionManager Instance
        {
            get
            {
                return instance;
            }
        }

        public void Init()
        {
            // Index 0 is a 7 by 4 grid of 28 frames, with a new frame every 3 update counts and a
            // 120 by 80 quad. Index 1 is 8 by 4 with 32 frames, a new frame every 6, and a 128 by
            // 128 quad.
            CreateExplosionSet("Explosion1", 7, 4, 3, 28, 120, 80);
            CreateExplosionSet("DeathExplosion1", 8, 4, 6, 32, 128, 128);
        }

        public void Update()
        {
            foreach (ExplosionSet explosionSet in ExplosionSets)
            {
                explosionSet.Update();
            }
        }

        public void Terminate()
        {
            foreach (ExplosionSet explosionSet in ExplosionSets)
            {
                explosionSet.Terminate();
            }
            ExplosionSets.Clear();
        }

        public void CreateExplosionSet(string materialname, int width_in_frames, int height_in_frames, int time_between_frames, int number_of_frames, float frame_width, float frame_height)
        {
            ExplosionSet explosionSet = new ExplosionSet();
            explosionSet.Init(materialname, width_in_frames, height_in_frames, time_between_frames, number_of_frames, frame_width, frame_height);
            ExplosionSets.Add(explosionSet);
        }

        /// <summary>
        /// type indexes ExplosionSets directly, so it must be below the number of sets. List
        /// indexing throws ArgumentOutOfRangeException otherwise, including after Terminate or
        /// Clear until Init runs again.
        /// </summary>
        public void CreateExplosion(int type, Vector3 position, float size)
        {
            ExplosionSet explosionSet = ExplosionSets[type];
            explosionSet.CreateExplosion(type, position, size);
        }

        /// <summary>
        /// Does the same as Terminate: destroys every live quad and empties the list of sets.
        /// </summary>
        public void Clear()
        {
            foreach (ExplosionSet explosionSet in ExplosionSets)
            {
                explosionSet.Terminate();
            }
            ExplosionSets.Clear();
        }
    }
}
