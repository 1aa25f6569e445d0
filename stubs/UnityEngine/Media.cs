// Stand-in for the Unity engine's rendering, animation, navigation and audio components (no drawing, no sound, no path finding): only what the game's scripts and the host call.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		/// <summary>
		/// Any name gives a shader here, created on first request and shared after that; Unity's
		/// Shader.Find returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!shaders.TryGetValue(name, out s)) { shaders[name] = s = new Shader(); s.name = name; }
			return s;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		readonly Dictionary<string, Color> colors;
		public Material(Shader shader) { this.shader = shader; colors = new Dictionary<string, Color>(); }
		public Material(Material source) { shader = source.shader; name = source.name; colors = new Dictionary<string, Color>(source.colors); }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : new Color(0, 0, 0); }
		public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material shared = new Material(Shader.Find("Standard"));
		[NonSerialized] bool instanced;
		public Material material
		{
			get { if (!instanced && shared != null) { shared = new Material(shared); instanced = true; } return shared; }
			set { shared = value; instanced = true; }
		}
		/// <summary>
		/// A box centred on the transform whose size is the transform's lossy scale, whatever is
		/// drawn; Unity's bounds enclose the rendered mesh in world space.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { base.width = width; base.height = height; }
		/// <summary>
		/// SetPixel and Apply do nothing here, so no pixel is stored or uploaded; Unity keeps the
		/// pixels and sends them to the graphics card on Apply.
		/// </summary>
		public void SetPixel(int x, int y, Color color) { }
		public void Apply() { }
	}


	public class Light : Behaviour
	{
		public float intensity = 1f;
	}

	public class ParticleSystem : Component
	{
		[NonSerialized] bool playing;
		public bool isPlaying { get { return playing; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
	}

	// Walks straight to its destination at speed (scaled time), facing the way it goes, and stops exactly on it.
	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		[NonSerialized] Vector3 dest;
		[NonSerialized] bool path;
		public Vector3 destination { get { return path ? dest : transform.position; } set { SetDestination(value); } }
		public bool SetDestination(Vector3 target)
		{
			if (!isActiveAndEnabled) return false;
			dest = target; path = true;
			return true;
		}
		internal override void EngineEnable(bool on) { if (!on) path = false; }
		internal override void Tick()
		{
			if (!path) return;
			Vector3 pos = transform.position, d = dest - pos;
			float step = speed * Time.deltaTime;
			if (d.x * d.x + d.z * d.z > 1e-8f) transform.rotation = Quaternion.LookRotation(new Vector3(d.x, 0, d.z));
			if (d.magnitude <= step) { transform.position = dest; path = false; }
			else transform.position = pos + d.normalized * step;
		}
	}

	public struct AnimatorStateInfo
	{
		public int fullPathHash { get { return 0; } }
	}

	// No controller: it keeps the parameters it is given; its state is an empty one.
	public class Animator : Behaviour
	{
		[NonSerialized] Dictionary<string, float> floats;
		[NonSerialized] Dictionary<string, int> ints;
		[NonSerialized] Dictionary<string, bool> bools;
		static T Get<T>(Dictionary<string, T> d, string k) { T v; return d != null && d.TryGetValue(k, out v) ? v : default(T); }
		static void Set<T>(ref Dictionary<string, T> d, string k, T v) { if (d == null) d = new Dictionary<string, T>(); d[k] = v; }
		public void SetFloat(string name, float value) { Set(ref floats, name, value); }
		public void SetInteger(string name, int value) { Set(ref ints, name, value); }
		public void SetBool(string name, bool value) { Set(ref bools, name, value); }
		public float GetFloat(string name) { return Get(floats, name); }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name) { h ^= c; h *= 16777619; }
			return h == 0 ? 1 : (int)h;
		}
	}

	public sealed class AudioClip : Object
	{
		public float length { get; private set; }
		internal AudioClip(string name, float length) { this.name = name; this.length = length; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip(name, frequency > 0 ? lengthSamples / (float)frequency : 0f);
		}
	}

	// Plays its clip for the clip's length on unscaled time, then stops unless it loops.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		[NonSerialized] bool playing, paused;
		[NonSerialized] float t;
		public float time { get { return t; } set { t = Math.Max(0f, value); } }
		public bool isPlaying { get { return playing; } }
		public void Play()
		{
			if (clip == null || !isActiveAndEnabled) return;
			if (!paused) t = 0f;
			paused = false; playing = true;
		}
		public void Pause() { if (playing) { playing = false; paused = true; } }
		public void Stop() { playing = paused = false; t = 0f; }
		internal override void EngineEnable(bool on) { if (!on) Stop(); }
		internal override void Tick()
		{
			if (!playing) return;
			if (clip == null) { Stop(); return; }
			t += Time.unscaledDeltaTime;
			if (t < clip.length) return;
			if (loop && clip.length > 0) t %= clip.length;
			else if (!loop) Stop();
		}
	}

	public class AudioListener : Behaviour { }

	public class WWW
	{
		public string url { get; private set; }
		public WWW(string url) { this.url = url; }
		// A local file is read whole by GetAudioClip, so the load is never pending.
		public bool isDone { get { return true; } }

		// Length from a WAV header (byte rate of "fmt ", size of "data"); 0 when the file is missing.
		public AudioClip GetAudioClip(bool threeD)
		{
			string path = url.StartsWith("file://") ? url.Substring(7) : url;
			float length = 0f;
			if (File.Exists(path))
			{
				byte[] b = File.ReadAllBytes(path);
				string s = System.Text.Encoding.ASCII.GetString(b);
				int f = s.IndexOf("fmt "), d = f < 0 ? -1 : s.IndexOf("data", f);
				if (d > 0 && d + 8 <= b.Length && f + 20 <= b.Length && BitConverter.ToInt32(b, f + 16) > 0) length = BitConverter.ToInt32(b, d + 4) / (float)BitConverter.ToInt32(b, f + 16);
			}
			return new AudioClip(Path.GetFileNameWithoutExtension(path), length);
		}
	}
}
