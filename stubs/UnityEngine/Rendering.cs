// Stand-in for the Unity engine's sprites, renderers, shaders, materials, cameras and colliders (not the real engine): state only, nothing is drawn or collides.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SpriteAlignment
	{
		Custom,
	}

	public sealed class Sprite : Object
	{
		Rect area;

		Sprite()
		{
		}

		public Rect rect { get { return area; } }

		public static Sprite Create(Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { area = rect };
		}
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();

		Shader()
		{
		}

		// The one shader of that name.
		public static Shader Find(string name)
		{
			Shader shader;
			// Any name gives a shader here. It is made on first use and then reused, so two finds
			// of one name give the same object. Unity's Shader.Find returns null for a shader it
			// does not know.
			if (!known.TryGetValue(name, out shader))
			{
				shader = new Shader();
				shader.name = name;
				known[name] = shader;
			}
			return shader;
		}
	}

	public class Material : Object
	{
		public Material(Shader shader)
		{
			this.shader = shader;
			name = (object)shader == null ? "" : shader.name;
		}

		public Shader shader { get; set; }
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;

		public Material material { get; set; }
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }

		public Color color { get; set; } = Color.white;
	}

	public sealed class Camera : Behaviour
	{
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class Collider2D : Component
	{
		public bool enabled { get; set; } = true;
	}

	public sealed class BoxCollider2D : Collider2D
	{
	}
}
