// Stand-in for XNA 3.1's Effect, EffectParameter, EffectTechnique and EffectPass: headless, the .fx file is not
// compiled. Parameters["name"] gives the parameter of that name (made on first use), which keeps the value last set;
// CurrentTechnique has one pass; Begin/End and the pass's Begin/End do nothing.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
	public class Effect : GraphicsResource
	{
		internal Effect(string name)
		{
			Name = name;
			Parameters = new EffectParameterCollection();
			CurrentTechnique = new EffectTechnique();
		}

		public EffectParameterCollection Parameters { get; private set; }
		public EffectTechnique CurrentTechnique { get; set; }
		public void Begin() { }
		public void End() { }
	}

	public sealed class EffectParameterCollection
	{
		readonly Dictionary<string, EffectParameter> parameters = new Dictionary<string, EffectParameter>();

		internal EffectParameterCollection() { }

		/// <summary>
		/// A name never seen before gets a new parameter here, whereas XNA returns null for a name
		/// the effect does not have.
		/// </summary>
		public EffectParameter this[string name]
		{
			get
			{
				EffectParameter p;
				if (!parameters.TryGetValue(name, out p)) parameters[name] = p = new EffectParameter(name);
				return p;
			}
		}
	}

	public sealed class EffectParameter
	{
		object value;

		internal EffectParameter(string name) { Name = name; }

		public string Name { get; private set; }

		public void SetValue(float value) { this.value = value; }
		public void SetValue(Vector2 value) { this.value = value; }
		public void SetValue(Vector3 value) { this.value = value; }
		public void SetValue(Vector4 value) { this.value = value; }
		public void SetValue(Matrix value) { this.value = value; }
		public void SetValue(Texture value) { this.value = value; }

		public float GetValueSingle() { return Get<float>(); }
		public Vector2 GetValueVector2() { return Get<Vector2>(); }
		public Vector3 GetValueVector3() { return Get<Vector3>(); }
		public Vector4 GetValueVector4() { return Get<Vector4>(); }
		public Matrix GetValueMatrix() { return Get<Matrix>(); }
		public Texture2D GetValueTexture2D() { return value as Texture2D; }

		T Get<T>() { return value is T ? (T)value : default(T); }
	}

	public sealed class EffectTechnique
	{
		internal EffectTechnique() { Passes = new EffectPassCollection(); }
		public EffectPassCollection Passes { get; private set; }
	}

	public sealed class EffectPassCollection : IEnumerable<EffectPass>
	{
		readonly EffectPass[] passes = { new EffectPass() };

		internal EffectPassCollection() { }

		public EffectPass this[int index] { get { return passes[index]; } }
		public int Count { get { return passes.Length; } }
		public IEnumerator<EffectPass> GetEnumerator() { return ((IEnumerable<EffectPass>)passes).GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return passes.GetEnumerator(); }
	}

	public sealed class EffectPass
	{
		internal EffectPass() { }
		public void Begin() { }
		public void End() { }
	}
}
