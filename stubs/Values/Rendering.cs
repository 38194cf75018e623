// Stand-in for Unity's renderers, materials, shaders, textures, sprites, meshes, fonts and text assets (no engine here: plain state, nothing is drawn)
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] bool _enabled = true;
		[SerializeField] Material _sharedMaterial;
		bool _ownsMaterial;

		public bool enabled { get => _enabled; set => _enabled = value; }

		public Material sharedMaterial
		{
			get => _sharedMaterial;
			set { _sharedMaterial = value; _ownsMaterial = false; }
		}

		// Like Unity: the first read makes this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (!_ownsMaterial && _sharedMaterial != null)
				{
					_sharedMaterial = new Material(_sharedMaterial);
					_ownsMaterial = true;
				}
				return _sharedMaterial;
			}
			set { _sharedMaterial = value; _ownsMaterial = true; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5f;
	}

	public sealed class MeshFilter : Component
	{
		public Mesh mesh;
		public Mesh sharedMesh { get => mesh; set => mesh = value; }
	}

	public sealed class Mesh : Object
	{
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

		public static int PropertyToID(string name)
		{
			if (!s_Ids.TryGetValue(name, out int id))
			{
				id = s_Ids.Count + 1;
				s_Ids.Add(name, id);
			}
			return id;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<int, Texture> _textures = new Dictionary<int, Texture>();
		readonly Dictionary<int, Color> _colors = new Dictionary<int, Color>();

		public Shader shader;

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			_textures = new Dictionary<int, Texture>(source._textures);
			_colors = new Dictionary<int, Color>(source._colors);
		}

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

		public void SetTexture(int nameID, Texture value) { _textures[nameID] = value; }
		public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
		public Texture GetTexture(int nameID) => _textures.TryGetValue(nameID, out Texture t) ? t : null;
		public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
		public void SetColor(int nameID, Color value) { _colors[nameID] = value; }
		public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
		public Color GetColor(int nameID) => _colors.TryGetValue(nameID, out Color c) ? c : Color.white;
		public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
		public FilterMode filterMode = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		public TextureFormat format { get; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false) { }

		/// <summary>
		/// mipChain and linear are ignored in this stub, unlike Unity, where they decide whether
		/// mipmaps exist and whether the texture is sampled as linear or sRGB.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
		{
			this.width = width;
			this.height = height;
			format = textureFormat;
		}

		/// <summary>
		/// Pixels are dropped in this stub, unlike Unity, which keeps them in the texture's memory
		/// to be read back and uploaded on Apply.
		/// </summary>
		public void SetPixel(int x, int y, Color color) { }

		public void Apply() { }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;

		public Bounds bounds => new Bounds(new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f),
			new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
		}
	}

	public sealed class Font : Object
	{
		public Font() { }

		public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }

		public string text { get; }
	}
}

namespace UnityEngine.Rendering
{
	public sealed class SortingGroup : Behaviour
	{
		public string sortingLayerName = "Default";
	}
}
