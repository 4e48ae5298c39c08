// Stand-in of the engine API (UnityEngine), headless: rendering and audio as plain holders. Nothing is drawn or heard;
// textures keep their pixels, materials their properties, and audio sources know whether they play.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		protected int m_width, m_height;

		protected Texture() { }

		public virtual int width { get { return m_width; } }
		public virtual int height { get { return m_height; } }
	}

	public class Texture2D : Texture
	{
		Color32[] pixels;

		public Texture2D(int width, int height)
		{
			m_width = width;
			m_height = height;
		}

		Color32[] Pixels { get { return pixels ?? (pixels = new Color32[Math.Max(0, m_width * m_height)]); } }

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_width || y >= m_height)
				return;
			Pixels[y * m_width + x] = new Color32(ToByte(color.r), ToByte(color.g), ToByte(color.b), ToByte(color.a));
		}

		static byte ToByte(float f) { return (byte)Math.Round(Mathf.Clamp01(f) * 255f); }

		public Color32[] GetPixels32() { return (Color32[])Pixels.Clone(); }

		public void SetPixels32(Color32[] colors)
		{
			if (colors != null && colors.Length == Pixels.Length)
				Array.Copy(colors, pixels, colors.Length);
			else
				Debug.LogError("SetPixels32 called with invalid number of pixels in the array");
		}

		/// <summary>
		/// Apply does nothing in this stub, whereas Unity's Apply uploads pixel changes to the GPU;
		/// here SetPixel and SetPixels32 are visible to GetPixels32 at once.
		/// </summary>
		public void Apply() { }
	}

	public class Shader : Object
	{
		internal Shader() { }
	}

	public class Material : Object
	{
		[NonSerialized] Dictionary<string, object> properties = new Dictionary<string, object>();

		internal Material() { shader = new Shader(); }

		public Shader shader { get; set; }
		public Color color { set { SetColor("_Color", value); } }

		/// <summary>
		/// Any stored property, and "_Color" and "_MainTex", always count as present in this stub;
		/// in Unity the answer depends on the material's shader.
		/// </summary>
		public bool HasProperty(string propertyName) { return properties.ContainsKey(propertyName) || propertyName == "_Color" || propertyName == "_MainTex"; }

		public Color GetColor(string propertyName)
		{
			object v;
			return properties.TryGetValue(propertyName, out v) && v is Color c ? c : Color.white;
		}

		public void SetColor(string propertyName, Color color) { properties[propertyName] = color; }

		public Texture GetTexture(string propertyName)
		{
			object v;
			return properties.TryGetValue(propertyName, out v) ? v as Texture : null;
		}

		public void SetTexture(string propertyName, Texture texture) { properties[propertyName] = texture; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { properties[propertyName + "_Offset"] = offset; }
	}

	public class Renderer : Component
	{
		Material[] m_materials;

		public bool enabled { get; set; } = true;

		public Material[] materials { get { return m_materials ?? (m_materials = new[] { new Material() }); } }

		public Material material
		{
			get { return materials.Length > 0 ? materials[0] : null; }
			set
			{
				if (materials.Length > 0)
					materials[0] = value;
				else
					m_materials = new[] { value };
			}
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;

		// The enabled camera on the first active object tagged "MainCamera", looked up on every access.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled)
						return c;
				}
				return null;
			}
		}

		// Plain perspective projection onto the screen (pixels, origin bottom-left; z is the depth in front of the camera).
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float aspect = Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
			float z = Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
			return new Vector3((l.x / (z * h * aspect) + 1f) * 0.5f * Screen.width, (l.y / (z * h) + 1f) * 0.5f * Screen.height, l.z);
		}
	}

	public class Light : Behaviour { }

	public class ParticleSystem : Component
	{
		public bool enableEmission { get; set; } = true;
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public class AudioClip : Object
	{
		// Settable in the stand-in: the host gives each placeholder clip its length in seconds.
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		float playTime = -1f;

		public AudioClip clip { get; set; }

		public bool isPlaying { get { return playTime >= 0f; } }

		public void Play()
		{
			if (clip == null)
				return;
			playTime = 0f;
		}

		public void PlayOneShot(AudioClip clip)
		{
			if (clip == null)
				Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
		}

		/// <summary>
		/// Not part of Unity, where playback advances by itself; here a played clip stays isPlaying
		/// until the host steps this clock past clip.length.
		/// </summary>
		internal void Advance(float dt)
		{
			if (playTime < 0f)
				return;
			playTime += dt;
			if (clip == null || playTime > clip.length)
				playTime = -1f;
		}
	}
}
