// Stand-in for the Unity engine (UnityEngine and UnityEngine.UI): the components of a plain headless
// engine. Nothing is drawn or played: sprites and clips are blank named placeholders, and an
// AudioSource prints what it would play aloud.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Sprite : Object
	{
		public Sprite(string name) { this.name = name; }
	}

	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public class SpriteRenderer : Component
	{
		public Sprite sprite;
		public int sortingOrder;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
			if (volume > 0)
				Console.WriteLine("Music: " + clip?.name);
		}

		public void Stop() { isPlaying = false; }

		public void PlayOneShot(AudioClip sound, float volumeScale)
		{
			if (volume * volumeScale > 0)
				Console.WriteLine("Sound: " + sound?.name);
		}
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;

		/// <summary>The camera on the object tagged "MainCamera".</summary>
		public static Camera main { get { return GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>(); } }

		/// <summary>As an orthographic camera maps pixels to world units.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 point)
		{
			float halfHeight = orthographicSize, halfWidth = orthographicSize * Screen.width / Screen.height;
			Vector3 centre = transform.position;
			return new Vector3(centre.x + (point.x / Screen.width * 2 - 1) * halfWidth, centre.y + (point.y / Screen.height * 2 - 1) * halfHeight, centre.z + point.z);
		}
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float gravityScale = 1;
	}

	public class BoxCollider2D : Behaviour
	{
		public Vector2 size = new Vector2(1, 1);

		internal bool Touches(BoxCollider2D other)
		{
			Vector3 a = transform.position, b = other.transform.position;
			return Math.Abs(a.x - b.x) * 2 <= Width + other.Width && Math.Abs(a.y - b.y) * 2 <= Height + other.Height;
		}

		float Width { get { return size.x * Math.Abs(transform.localScale.x); } }
		float Height { get { return size.y * Math.Abs(transform.localScale.y); } }
	}

	public class Collision2D
	{
		public GameObject gameObject { get; internal set; }
	}

	static class Physics
	{
		const float gravity = -9.81f;

		/// <summary>
		/// Moves each body by its velocity, then tells both objects of every collider pair with a body
		/// that has come to touch since the last step.
		/// </summary>
		internal static void Step(float dt, HashSet<(BoxCollider2D, BoxCollider2D)> contacts)
		{
			List<BoxCollider2D> colliders = Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<BoxCollider2D>()).ToList();
			foreach (Rigidbody2D body in Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Rigidbody2D>()).ToList())
			{
				if (body.gravityScale != 0)
					body.velocity.y += gravity * body.gravityScale * dt;
				body.transform.position = body.transform.position + (Vector3)(body.velocity * dt);
			}
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					BoxCollider2D a = colliders[i], b = colliders[j];
					if (a.gameObject == b.gameObject || (a.GetComponent<Rigidbody2D>() is null && b.GetComponent<Rigidbody2D>() is null))
						continue;
					if (!a.Touches(b))
						contacts.Remove((a, b));
					else if (contacts.Add((a, b)))
					{
						a.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
						b.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
					}
				}
		}
	}
}

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Sprite sprite;
		public Color color = new Color(1, 1, 1, 1);
	}

	public class Text : Behaviour
	{
		public string text = string.Empty;
		public Color color = new Color(1, 1, 1, 1);
	}
}
