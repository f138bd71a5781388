/*
 * Wraps a renderable Quad so callers can set position, orientation, facing direction, size and
 * visibility as properties, with each setter pushing the change straight into the quad's World
 * matrix or fields. SceneNode and SceneMatrix hold similar transform data, and SceneMatrix
 * converts between a matrix and its position and orientation.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace MIRELIX
{
	public class SceneNode
	{
		public bool IsVisible;
		public Vector3 Position;
		public Vector3 Scale;
		public Quaternion Orientation;
		public SceneNode()
		{

		}
	}

	public class SceneMatrix
	{
		private Vector3 scale_;
		private Vector3 position;
		private Quaternion orientation;
		public Matrix Matrix
		{
			// The getter rebuilds from position and orientation only, so scale given to the setter
			// is not kept in the result.
			get { return Matrix.CreateTranslation(position) * Matrix.CreateFromQuaternion(orientation); }
			set { value.Decompose(out scale_, out orientation, out position); }
		}

		public Vector3 Position
		{
			get { return position; }
			set { position = value; }
		}

		public Quaternion Orientation
		{
			get { return orientation; }
			set { orientation = value; }
		}
		public SceneMatrix()
		{

		}
	}

	public class GraphicsQuad
	{
		public Quad quad;

		private Vector3 position;
		private Quaternion orientation;
		private Vector3 direction;
		private float width;
		private float height;
		
		public Vector3 Color;

		public GraphicsQuad(string quadname)
		{
			quad = Quad.Create(quadname);
		}

		public GraphicsQuad(string quadname, float width, float height, int renderqueue)
		{
			quad = Quad.Create(quadname, width, height, renderqueue);
			this.width = width;
			this.height = height;
		}

		public void SetUV(Vector4 rect)
		{
			quad.TexcoordRectangle = rect;
		}

		/// <summary>
		/// CreateFromQuaternion writes the whole matrix, so the translation has to be set after it.
		/// </summary>
		public void UpdateMatrix()
		{
			Matrix.CreateFromQuaternion(ref orientation, out quad.World);
			quad.World.Translation = position;
		}

		public Vector3 Position
		{
			get { return position; }
			set { position = value; UpdateMatrix(); }
		}

		

		public Quaternion Orientation
		{
			get { return orientation; }
			set { orientation = value; UpdateMatrix(); }
		}

		/// <summary>
		/// Builds an orthonormal basis from the direction and world up; a direction along
		/// Vector3.Up gives a zero cross product and no usable right vector. The orientation field
		/// is left unchanged, so a later Position or Orientation set rebuilds World from it and
		/// replaces this basis.
		/// </summary>
		public Vector3 Direction
		{
			get { return quad.Direction; }
			set { quad.Direction = value; 

			Vector3 direction = quad.Direction;

			Vector3 right = Vector3.Cross(direction, Vector3.Up);
			right.Normalize();

			Vector3 upVector = Vector3.Cross(right, direction);
			upVector.Normalize();

			quad.World.Forward = direction;
			quad.World.Up = upVector;
			quad.World.Right = right;
			}
		}

		/// <summary>
		/// The quad stores half extents: a width of 4 becomes HalfWidth 2.
		/// </summary>
		public float Width
		{
			get { return width; }
			set {
				width = value;
				quad.HalfWidth = width / 2.0f;
			}
		}

		public float Height
		{
			get { return height; }
			set
			{
				height = value;
				quad.HalfHeight = height / 2.0f;
			}
		}

		private bool visible = true;
		
		public bool Visible
		{
			get { return visible; }
			set { visible = value; quad.Visible = value; }
		}

		public void SetTexture(string texturename)
		{
		}

		/// <summary>
		/// Hides and unregisters the quad, then drops it; a second call does nothing.
		/// </summary>
		public void Destroy()
		{
			if (quad != null)
			{
				quad.Visible = false;

				GraphicsSystem.Instance.RemoveGraphicsObject(quad);

				quad = null;
			}
		}
	}
}
