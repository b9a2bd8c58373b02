// Stand-in for the Unity engine: renderers, materials, shaders, textures and meshes as plain state holders (nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}

	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();
		static int _globalMaximumLOD = int.MaxValue;

		int _maximumLOD = int.MaxValue;

		// Every shader is at hand headless: one instance a name.
		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			Shader shader;
			// An unknown name makes and keeps a new shader here, while Unity's Shader.Find gives
			// null for a shader it does not have.
			if (!_shaders.TryGetValue(name, out shader))
			{
				shader = new Shader();
				shader.name = name;
				_shaders[name] = shader;
			}
			return shader;
		}

		public static int globalMaximumLOD { get { return _globalMaximumLOD; } set { _globalMaximumLOD = value; } }
	}

	public class Texture : Object
	{
		[SerializeField] protected int m_Width;
		[SerializeField] protected int m_Height;
		[SerializeField] TextureWrapMode m_WrapMode;
		[SerializeField] FilterMode m_FilterMode = FilterMode.Bilinear;
		[SerializeField] int m_AnisoLevel = 1;

		public TextureWrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
	}

	// A blank placeholder texture of a size.
	public sealed class Texture2D : Texture
	{
		/// <summary>
		/// Only the size is kept here, while Unity's Texture2D constructor also allocates the
		/// texture's pixel data.
		/// </summary>
		public Texture2D(int width, int height)
		{
			m_Width = width;
			m_Height = height;
		}
	}

	public class Material : Object
	{
		// Properties by name; a memberwise copy (Instantiate) takes its own dictionaries on first use.
		Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
		Dictionary<string, float> _floats = new Dictionary<string, float>();
		Dictionary<string, Vector4> _vectors = new Dictionary<string, Vector4>();
		Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> _scales = new Dictionary<string, Vector2>();
		Material _owner;
		Shader _shader;
		int _renderQueue = -1;

		public Material(Shader shader)
		{
			_owner = this;
			_shader = shader;
		}

		public Material(Material source)
		{
			_owner = this;
			name = source.name;
			CopyPropertiesFromMaterial(source);
			_shader = source._shader;
			_renderQueue = source._renderQueue;
		}

		void Own()
		{
			if (ReferenceEquals(_owner, this))
				return;
			_owner = this;
			_colors = new Dictionary<string, Color>(_colors);
			_textures = new Dictionary<string, Texture>(_textures);
			_floats = new Dictionary<string, float>(_floats);
			_vectors = new Dictionary<string, Vector4>(_vectors);
			_offsets = new Dictionary<string, Vector2>(_offsets);
			_scales = new Dictionary<string, Vector2>(_scales);
		}

		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		public void SetColor(string propertyName, Color color) { Own(); _colors[propertyName] = color; }

		public void SetTexture(string propertyName, Texture texture) { Own(); _textures[propertyName] = texture; }
		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return _textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset) { Own(); _offsets[propertyName] = offset; }

		public void SetTextureScale(string propertyName, Vector2 scale) { Own(); _scales[propertyName] = scale; }
		public Vector2 GetTextureScale(string propertyName)
		{
			Vector2 v;
			return _scales.TryGetValue(propertyName, out v) ? v : Vector2.one;
		}

		public bool HasProperty(string propertyName)
		{
			// _Color and _MainTex count as present on every material here, whatever its shader,
			// while Unity answers from the properties the material's shader declares.
			return propertyName == "_Color" || propertyName == "_MainTex"
				|| _colors.ContainsKey(propertyName) || _textures.ContainsKey(propertyName) || _floats.ContainsKey(propertyName)
				|| _vectors.ContainsKey(propertyName) || _offsets.ContainsKey(propertyName) || _scales.ContainsKey(propertyName);
		}

		public void CopyPropertiesFromMaterial(Material mat)
		{
			_owner = this;
			_colors = new Dictionary<string, Color>(mat._colors);
			_textures = new Dictionary<string, Texture>(mat._textures);
			_floats = new Dictionary<string, float>(mat._floats);
			_vectors = new Dictionary<string, Vector4>(mat._vectors);
			_offsets = new Dictionary<string, Vector2>(mat._offsets);
			_scales = new Dictionary<string, Vector2>(mat._scales);
		}
	}

	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material[] m_Materials = new Material[0];
		[SerializeField] bool m_CastShadows = true;
		[SerializeField] bool m_ReceiveShadows = true;
		[SerializeField] int m_SortingOrder;
		// Which of the materials were made this renderer's own copies (renderer.material, as Unity).
		[NonSerialized] bool[] _instanced;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0)
					m_Materials = new Material[1];
				m_Materials[0] = value;
				Uninstance(0);
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); _instanced = null; }
		}

		// The first material, copied once for this renderer.
		public Material material
		{
			get { return Instance(0); }
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				Material[] result = new Material[m_Materials.Length];
				for (int i = 0; i < result.Length; i++)
					result[i] = Instance(i);
				return result;
			}
			set { sharedMaterials = value; }
		}

		void Uninstance(int index)
		{
			if (_instanced != null && index < _instanced.Length)
				_instanced[index] = false;
		}

		Material Instance(int index)
		{
			if (index >= m_Materials.Length)
				return null;
			if (_instanced == null || _instanced.Length != m_Materials.Length)
			{
				bool[] was = _instanced;
				_instanced = new bool[m_Materials.Length];
				if (was != null)
					Array.Copy(was, _instanced, Math.Min(was.Length, _instanced.Length));
			}
			if (!_instanced[index])
			{
				Material source = m_Materials[index];
				Material copy = source != null ? new Material(source) : new Material(Shader.Find("Diffuse"));
				copy.name = (source != null ? source.name : "Default-Diffuse") + " (Instance)";
				m_Materials[index] = copy;
				_instanced[index] = true;
			}
			return m_Materials[index];
		}

		// The world box of the mesh (if any) through the transform, else of the transform's scale.
		public Bounds bounds
		{
			get
			{
				Transform t = transform;
				MeshFilter filter = GetComponent<MeshFilter>();
				Mesh mesh = filter != null ? filter.sharedMesh : null;
				Bounds local = mesh != null && mesh.vertexCount > 0 ? mesh.bounds : new Bounds(Vector3.zero, Vector3.one);
				Vector3 c = local.center, h = local.extents;
				Bounds b = new Bounds(t.TransformPoint(c), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(t.TransformPoint(c + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z)));
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public sealed class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		Vector3[] _normals = new Vector3[0];
		Vector2[] _uv = new Vector2[0];
		Vector2[] _uv2 = new Vector2[0];
		Color[] _colors = new Color[0];
		int[] _triangles = new int[0];
		Bounds _bounds;

		// The arrays are copied in and out, as Unity does, so copies of a mesh never share them.
		public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = Copy(value); RecalculateBounds(); } }
		public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = Copy(value); } }
		public Color[] colors { get { return (Color[])_colors.Clone(); } set { _colors = Copy(value); } }
		public int[] triangles { get { return (int[])_triangles.Clone(); } set { _triangles = Copy(value); } }
		public int vertexCount { get { return _vertices.Length; } }
		public Bounds bounds { get { return _bounds; } set { _bounds = value; } }

		static T[] Copy<T>(T[] array) { return array == null ? new T[0] : (T[])array.Clone(); }

		public void Clear()
		{
			_vertices = new Vector3[0];
			_normals = new Vector3[0];
			_uv = new Vector2[0];
			_uv2 = new Vector2[0];
			_colors = new Color[0];
			_triangles = new int[0];
			_bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0)
			{
				_bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(_vertices[0], Vector3.zero);
			foreach (Vector3 v in _vertices)
				b.Encapsulate(v);
			_bounds = b;
		}
	}

	public sealed class MeshFilter : Component
	{
		[SerializeField] Mesh m_Mesh;
		[NonSerialized] bool _instanced;

		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; _instanced = false; } }

		// This filter's own copy of the mesh, made on first use (a new mesh if there is none), as Unity.
		public Mesh mesh
		{
			get
			{
				if (!_instanced)
				{
					Mesh copy = m_Mesh != null ? (Mesh)Object.Instantiate(m_Mesh) : new Mesh();
					copy.name = (m_Mesh != null ? m_Mesh.name : "") + " Instance";
					m_Mesh = copy;
					_instanced = true;
				}
				return m_Mesh;
			}
			set { m_Mesh = value; _instanced = true; }
		}
	}

	// A text file asset; the host makes one with its text and registers it (Resources.Register).
	public class TextAsset : Object
	{
		string _text;
		byte[] _bytes;

		public TextAsset() : this("") { }

		public TextAsset(string text)
		{
			_text = text ?? "";
			_bytes = System.Text.Encoding.UTF8.GetBytes(_text);
		}

		// Settable for the host, which fills the assets it registers.
		public string text
		{
			get { return _text; }
			// Unity's TextAsset.text is read-only, while here the setter also recomputes the UTF-8
			// bytes so that the text and its bytes stay in step.
			set
			{
				_text = value ?? "";
				_bytes = System.Text.Encoding.UTF8.GetBytes(_text);
			}
		}
		public override string ToString() { return _text; }
	}
}
