using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MIRELIX
{
	/// <summary>
	/// Draws every visible quad of one name together: one texture, one effect, and up to Count
	/// quads per draw call. There is one batch per name, made on first use from its entry in
	/// Content/Data/BatchedQuads.xml.
	/// </summary>
	public class BatchedQuads : IRenderable
	{
		private const string SettingsFileName = "Data/BatchedQuads.xml";

		/// <summary>
		/// Every entry of the settings file by name; read once, at the first GetBatchedQuads.
		/// </summary>
		private static Dictionary<string, BatchedQuadsSettings> settings_ = null;
		private static Dictionary<string, BatchedQuads> batchedQuads_ = new Dictionary<string, BatchedQuads>();

		public float PreferredWidth;
		public float PreferredHeight;
		public int PreferredRenderQueue;

		private QuadTypeEnum quadType_;
		private int count_;
		private bool updateUV_;
		private Vector2 offset_;

		private Material material_;
		private Texture2D texture_;
		private VertexDeclaration vertexDeclaration_;
		private VertexPositionTexture[] vertices_;
		private short[] indices_;

		private List<Quad> quads_ = new List<Quad>();

		private BatchedQuads(BatchedQuadsSettings settings)
		{
			PreferredWidth = settings.Width;
			PreferredHeight = settings.Height;
			PreferredRenderQueue = settings.RenderQueue;

			quadType_ = (QuadTypeEnum)Enum.Parse(typeof(QuadTypeEnum), settings.QuadType);
			count_ = settings.Count;
			updateUV_ = settings.UpdateUV;
			offset_ = settings.Offset;

			ContentManager content = Tanarec.Instance.Content;
			material_ = new Material(content, settings.EffectFileName);
			texture_ = content.Load<Texture2D>(settings.TextureFileName);

			vertexDeclaration_ = new VertexDeclaration(Global.GraphicsDevice, VertexPositionTexture.VertexElements);
			vertices_ = new VertexPositionTexture[4 * count_];
			indices_ = new short[6 * count_];
			// Every quad is two triangles over its four corners, clockwise as seen from the front:
			// quad 1 gives 4,5,6 and 4,6,7.
			for (int i = 0; i < count_; i++)
			{
				indices_[i * 6] = (short)(i * 4);
				indices_[i * 6 + 1] = (short)(i * 4 + 1);
				indices_[i * 6 + 2] = (short)(i * 4 + 2);
				indices_[i * 6 + 3] = (short)(i * 4);
				indices_[i * 6 + 4] = (short)(i * 4 + 2);
				indices_[i * 6 + 5] = (short)(i * 4 + 3);
			}
		}

		/// <summary>
		/// Returns the batch of that name, making it the first time. A name with no entry in the
		/// settings file throws.
		/// </summary>
		public static BatchedQuads GetBatchedQuads(string name)
		{
			BatchedQuads batchedQuads;
			if (!batchedQuads_.TryGetValue(name, out batchedQuads))
			{
				if (settings_ == null)
				{
					LoadSettings();
				}

				BatchedQuadsSettings settings;
				if (!settings_.TryGetValue(name, out settings))
				{
					throw new ArgumentException("No quad named \"" + name + "\" in " + SettingsFileName + ".", "name");
				}

				batchedQuads = new BatchedQuads(settings);
				batchedQuads_.Add(name, batchedQuads);
			}
			return batchedQuads;
		}

		private static void LoadSettings()
		{
			XmlSerializer serializer = new XmlSerializer(typeof(BatchedQuadsSettings[]));
			BatchedQuadsSettings[] allSettings;
			using (StreamReader reader = new StreamReader(Path.Combine(Tanarec.Instance.Content.RootDirectory, SettingsFileName)))
			{
				allSettings = (BatchedQuadsSettings[])serializer.Deserialize(reader);
			}

			settings_ = new Dictionary<string, BatchedQuadsSettings>();
			foreach (BatchedQuadsSettings settings in allSettings)
			{
				settings_.Add(settings.Name, settings);
			}
		}

		public void AddToBatch(GraphicsObject renderable)
		{
			quads_.Add((Quad)renderable);
		}

		/// <summary>
		/// The vertices are built in world space, so the effect gets an identity World matrix.
		/// More quads than Count are drawn in several calls.
		/// </summary>
		public void Draw(GraphicsDevice graphics, Camera camera)
		{
			Matrix world = Matrix.Identity;
			GraphicsSystem.Instance.PopulateAutoShaderParameters(ref world, camera, material_.AutoShaderParameters);
			material_.Effect.Parameters["Texture"].SetValue(texture_);

			// The camera's own placement in the world, whose axes the billboards take.
			Matrix cameraWorld = Matrix.Invert(camera.View);

			graphics.VertexDeclaration = vertexDeclaration_;

			for (int first = 0; first < quads_.Count; first += count_)
			{
				int quadCount = Math.Min(count_, quads_.Count - first);
				for (int i = 0; i < quadCount; i++)
				{
					BuildQuadVertices(quads_[first + i], ref cameraWorld, i * 4);
				}

				material_.Effect.Begin();
				foreach (EffectPass pass in material_.Effect.CurrentTechnique.Passes)
				{
					pass.Begin();
					graphics.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices_, 0, quadCount * 4, indices_, 0, quadCount * 2);
					pass.End();
				}
				material_.Effect.End();
			}

			quads_.Clear();
		}

		/// <summary>
		/// Writes the quad's corners from vertex index first on: top-left, top-right, bottom-right,
		/// bottom-left, around its World translation and moved by Offset within its plane.
		/// </summary>
		private void BuildQuadVertices(Quad quad, ref Matrix cameraWorld, int first)
		{
			Vector3 centre = quad.World.Translation;
			Vector3 right;
			Vector3 up;
			switch (quadType_)
			{
				case QuadTypeEnum.Billboard:
					// Parallel to the screen.
					right = cameraWorld.Right;
					up = cameraWorld.Up;
					break;
				case QuadTypeEnum.BillboardOrientedSelf:
					// Upright along Direction as the quad's World turns it, swung about that axis to
					// face the camera.
					up = Vector3.Normalize(Vector3.TransformNormal(quad.Direction, quad.World));
					right = Vector3.Normalize(Vector3.Cross(up, cameraWorld.Translation - centre));
					break;
				default:
					// Flat in the World's XZ plane, its top towards the World's Forward.
					right = quad.World.Right;
					up = quad.World.Forward;
					break;
			}

			float left = offset_.X - quad.HalfWidth;
			float rightEdge = offset_.X + quad.HalfWidth;
			float top = offset_.Y + quad.HalfHeight;
			float bottom = offset_.Y - quad.HalfHeight;

			// X,Y is the top-left texture coordinate and Z,W the bottom-right.
			Vector4 uv = updateUV_ ? quad.TexcoordRectangle : new Vector4(0, 0, 1, 1);

			vertices_[first].Position = centre + right * left + up * top;
			vertices_[first].TextureCoordinate = new Vector2(uv.X, uv.Y);
			vertices_[first + 1].Position = centre + right * rightEdge + up * top;
			vertices_[first + 1].TextureCoordinate = new Vector2(uv.Z, uv.Y);
			vertices_[first + 2].Position = centre + right * rightEdge + up * bottom;
			vertices_[first + 2].TextureCoordinate = new Vector2(uv.Z, uv.W);
			vertices_[first + 3].Position = centre + right * left + up * bottom;
			vertices_[first + 3].TextureCoordinate = new Vector2(uv.X, uv.W);
		}
	}
}
