// Stand-in for the Unity engine's sprites, renderers, shaders, materials, cameras and colliders (not the real engine): state only, nothing is drawn or collides.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SpriteAlignment
	{
		Center,
		TopLeft,
		TopCenter,
		TopRight,
		LeftCenter,
		RightCenter,
		BottomLeft,
		BottomCenter,
		BottomRight,
		Custom,
	}

	public sealed class Sprite : Object
	{
		Rect area;
		Vector2 pivotPixels;

		Sprite()
		{
		}

		public Rect rect { get { return area; } }

		// In pixels from the rect's corner, as Unity's.
		public Vector2 pivot { get { return pivotPixels; } }

		// The pivot is given normalised (0 to 1 across the rect).
		public static Sprite Create(Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite sprite = new Sprite();
			sprite.area = rect;
			sprite.pivotPixels = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			return sprite;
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
		public int sortingOrder { get; set; }
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }

		public Color color { get; set; } = Color.white;
	}

	public sealed class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;

		// The first enabled camera on an active object.
		public static Camera main
		{
			get
			{
				foreach (Object o in Scene.FindAll(typeof(Camera), false))
				{
					if (((Camera)o).enabled) return (Camera)o;
				}
				return null;
			}
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;

		public Vector3 center { get; set; }
	}

	public class Collider2D : Component
	{
		public bool enabled { get; set; } = true;
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
	}
}
