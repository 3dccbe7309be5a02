// A plain stand-in for the Unity engine, not the real one: renderers, materials, meshes, lights and render settings keep what is set on them and draw nothing.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] shared = new Material[0];
		bool instanced;

		public bool enabled { get; set; } = true;
		public bool useLightProbes { get; set; }
		public Transform lightProbeAnchor { get; set; }

		/// <summary>The material this renderer shares with others (as a prefab's renderers do); setting it drops any own copy.</summary>
		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set
			{
				shared = new[] { value };
				instanced = false;
			}
		}
		public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } }

		/// <summary>This renderer's own copy of its first material, made on first use; a material set here is its own.</summary>
		public Material material
		{
			get { return materials.Length > 0 ? shared[0] : null; }
			set
			{
				shared = new[] { value };
				instanced = true;
			}
		}

		/// <summary>This renderer's own copies of its materials, made on first use.</summary>
		public Material[] materials
		{
			get
			{
				if (!instanced)
				{
					for (int i = 0; i < shared.Length; i++)
						if (shared[i] != null)
							shared[i] = new Material(shared[i]);
					instanced = true;
				}
				return (Material[])shared.Clone();
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		readonly Dictionary<int, float> blendShapeWeights = new Dictionary<int, float>();

		public Mesh sharedMesh { get; set; }
		public Bounds localBounds { get; set; }

		public void SetBlendShapeWeight(int index, float value) { blendShapeWeights[index] = value; }
	}

	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[0];

		public void SetVertexCount(int count) { Array.Resize(ref positions, count); }

		public void SetPosition(int index, Vector3 position) { positions[index] = position; }

		public void SetWidth(float start, float end) { }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get { return new Vector3[0]; } }
		public Bounds bounds { get; set; }
		public int blendShapeCount { get { return 0; } }
	}

	public class MeshFilter : Component
	{
		Mesh own;

		/// <summary>This filter's own mesh, made on first use (empty: there are no mesh assets).</summary>
		public Mesh mesh { get { return own ?? (own = new Mesh()); } }
	}

	public class TextMesh : Component
	{
		public string text { get; set; }
	}

	public class GUIText : Behaviour
	{
		public string text { get; set; }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, object> globals = new Dictionary<string, object>();

		public static int globalMaximumLOD { get; set; } = int.MaxValue;

		/// <summary>A shader of that name (there are no shader assets, so any name is found).</summary>
		public static Shader Find(string name) { return new Shader { name = name }; }

		public static void SetGlobalFloat(string propertyName, float value) { globals[propertyName] = value; }
		public static void SetGlobalVector(string propertyName, Vector4 value) { globals[propertyName] = value; }
		public static void SetGlobalColor(string propertyName, Color value) { globals[propertyName] = value; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> properties;

		public Material(Shader shader)
		{
			this.shader = shader;
			properties = new Dictionary<string, object>();
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			properties = new Dictionary<string, object>(source.properties);
		}

		public Shader shader { get; set; }

		public Color color
		{
			get { return GetValue<Vector4>("_Color", Color.white); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		/// <summary>True: there are no shader assets to say otherwise, so every property is taken to exist.</summary>
		public bool HasProperty(string propertyName) { return true; }

		public void SetFloat(string propertyName, float value) { properties[propertyName] = value; }
		public float GetFloat(string propertyName) { return GetValue(propertyName, 0f); }
		// Colours and vectors share one store, as a shader's colour property is a vector of four.
		public void SetColor(string propertyName, Color value) { properties[propertyName] = (Vector4)value; }
		public void SetVector(string propertyName, Vector4 value) { properties[propertyName] = value; }
		public Vector4 GetVector(string propertyName) { return GetValue(propertyName, Vector4.zero); }
		public void SetMatrix(string propertyName, Matrix4x4 value) { properties[propertyName] = value; }
		public void SetTexture(string propertyName, Texture value) { properties[propertyName] = value; }
		public Texture GetTexture(string propertyName) { return GetValue<Texture>(propertyName, null); }

		T GetValue<T>(string propertyName, T otherwise)
		{
			object value;
			return properties.TryGetValue(propertyName, out value) && value is T ? (T)value : otherwise;
		}
	}

	public enum LightShadows
	{
		None = 0,
	}

	public class Light : Behaviour
	{
		public LightShadows shadows { get; set; }
		public int cullingMask { get; set; } = -1;
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f);
	}

	public enum FogMode
	{
		Linear = 1,
	}

	public enum LightmapsMode
	{
		NonDirectional = 0,
		SeparateDirectional = 2,
	}

	public sealed class LightProbes : Object
	{
	}

	public sealed class LightmapData
	{
		public Texture2D lightmapFar { get; set; }
		public Texture2D lightmapNear { get; set; }
	}

	public static class LightmapSettings
	{
		public static LightmapsMode lightmapsMode { get; set; }
		public static LightProbes lightProbes { get; set; }
		public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
	}

	public struct LOD
	{
		public float screenRelativeTransitionHeight;
		public Renderer[] renderers;

		public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
		{
			this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
			this.renderers = renderers;
		}
	}

	public class LODGroup : Component
	{
		LOD[] lods = new LOD[0];

		public void SetLODS(LOD[] scriptingLODs) { lods = (LOD[])scriptingLODs.Clone(); }

		public void RecalculateBounds() { }
	}

	public static class QualitySettings
	{
		static readonly string[] levelNames = { "Lowest", "Low", "Medium", "High", "Higher", "Highest" };
		static int level = 3;

		public static string[] names { get { return (string[])levelNames.Clone(); } }
		public static int antiAliasing { get; set; }

		public static int GetQualityLevel() { return level; }

		public static void SetQualityLevel(int index) { level = Mathf.Clamp(index, 0, levelNames.Length - 1); }
	}

	/// <summary>What the machine is: read where .NET can tell, plain values for the graphics device.</summary>
	public static class SystemInfo
	{
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }
		public static int processorCount { get { return System.Environment.ProcessorCount; } }

		/// <summary>Megabytes of memory.</summary>
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }

		public static int graphicsMemorySize { get { return 0; } }
		public static string graphicsDeviceName { get { return "None"; } }
		public static int graphicsShaderLevel { get { return 30; } }
		public static bool supportsRenderTextures { get { return true; } }

		public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }
	}

	public struct LayerMask
	{
		// Unity's built-in layers, then the project's own layers from 8 on, in the order the code names them.
		static readonly string[] layerNames =
		{
			"Default", "TransparentFX", "Ignore Raycast", null, "Water", null, null, null,
			"Terrain", "Screen", "ConversionTrigger", "OffscreenVisible", "OffscreenHidden",
		};

		int mask;

		/// <summary>The layer's index, or -1 for a name no layer has.</summary>
		public static int NameToLayer(string layerName) { return Array.IndexOf(layerNames, layerName); }

		public static implicit operator int(LayerMask mask) { return mask.mask; }
		public static implicit operator LayerMask(int value) { return new LayerMask { mask = value }; }
	}

	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position;
			public Vector3 velocity;
			public Color color;
			public float size;
		}

		Particle[] particles = new Particle[0];

		public int maxParticles { get; set; } = 1000;

		public void Play(bool withChildren) { }
		public void Stop(bool withChildren) { }
		public void Clear(bool withChildren) { particles = new Particle[0]; }

		/// <summary>Copies the live particles into particles and returns how many there are.</summary>
		public int GetParticles(Particle[] particles)
		{
			int count = Math.Min(particles.Length, this.particles.Length);
			Array.Copy(this.particles, particles, count);
			return count;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			this.particles = new Particle[Math.Min(size, maxParticles)];
			Array.Copy(particles, this.particles, this.particles.Length);
		}
	}

	public struct CharacterInfo
	{
		/// <summary>The character this glyph draws.</summary>
		public int index;
	}

	public sealed class Font : Object
	{
		/// <summary>The glyphs the font has made so far; none, as nothing is drawn.</summary>
		public CharacterInfo[] characterInfo { get; set; } = new CharacterInfo[0];
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
		public static void SetRenderTarget(RenderTexture rt) { }
	}

	public static class GL
	{
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadPixelMatrix() { }
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
	}
}
