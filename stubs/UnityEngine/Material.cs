// A plain stand-in for Unity's engine.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Properties live in dictionaries keyed by Shader.PropertyToID, and the shader supplies no
	/// defaults, so an unset float, color or vector reads as zero and an unset texture as null,
	/// whereas Unity starts a material from its shader's property defaults; the copy constructor
	/// duplicates every table.
	/// </summary>
	public class Material : Object
	{
		private static readonly int MainTexId = Shader.PropertyToID("_MainTex");
		private static readonly int ColorId = Shader.PropertyToID("_Color");

		private readonly Dictionary<int, float> myFloats;
		private readonly Dictionary<int, Vector4> myVectors;
		private readonly Dictionary<int, Texture> myTextures;
		private readonly HashSet<string> myKeywords;

		public Material(Shader shader)
		{
			this.shader = shader;
			myFloats = new Dictionary<int, float>();
			myVectors = new Dictionary<int, Vector4>();
			myTextures = new Dictionary<int, Texture>();
			myKeywords = new HashSet<string>();
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			myFloats = new Dictionary<int, float>(source.myFloats);
			myVectors = new Dictionary<int, Vector4>(source.myVectors);
			myTextures = new Dictionary<int, Texture>(source.myTextures);
			myKeywords = new HashSet<string>(source.myKeywords);
		}

		public Shader shader { get; set; }

		public Color color
		{
			get
			{
				Vector4 v = GetVector(ColorId);
				return new Color(v.x, v.y, v.z, v.w);
			}
			set
			{
				SetColor(ColorId, value);
			}
		}

		public Texture mainTexture
		{
			get
			{
				myTextures.TryGetValue(MainTexId, out Texture texture);
				return texture;
			}
			set
			{
				myTextures[MainTexId] = value;
			}
		}

		public void SetFloat(string name, float value)
		{
			SetFloat(Shader.PropertyToID(name), value);
		}

		public void SetFloat(int nameID, float value)
		{
			myFloats[nameID] = value;
		}

		public float GetFloat(string name)
		{
			myFloats.TryGetValue(Shader.PropertyToID(name), out float value);
			return value;
		}

		public void SetColor(string name, Color value)
		{
			SetColor(Shader.PropertyToID(name), value);
		}

		public void SetColor(int nameID, Color value)
		{
			myVectors[nameID] = new Vector4(value.r, value.g, value.b, value.a);
		}

		public void SetVector(string name, Vector4 value)
		{
			myVectors[Shader.PropertyToID(name)] = value;
		}

		public Vector4 GetVector(string name)
		{
			return GetVector(Shader.PropertyToID(name));
		}

		public void SetTexture(string name, Texture value)
		{
			myTextures[Shader.PropertyToID(name)] = value;
		}

		public void EnableKeyword(string keyword)
		{
			myKeywords.Add(keyword);
		}

		public void DisableKeyword(string keyword)
		{
			myKeywords.Remove(keyword);
		}

		private Vector4 GetVector(int nameID)
		{
			myVectors.TryGetValue(nameID, out Vector4 value);
			return value;
		}
	}
}
