// Stand-in of the Unity engine's scene parts the scripts touch: physics contacts (Rigidbody, Collider,
// Collision, ContactPoint), Mesh/MeshFilter, the legacy ParticleEmitter and Camera.

namespace UnityEngine
{
	public enum RigidbodyConstraints { FreezeAll }

	public class Rigidbody : Component
	{
		public RigidbodyConstraints constraints;
		internal bool m_Sleeping;
		public bool IsSleeping() { return m_Sleeping; }
		public void WakeUp() { m_Sleeping = false; }
	}

	public class Collider : Component { }

	public struct ContactPoint
	{
		public Collider otherCollider;
	}

	public class Collision
	{
		public ContactPoint[] contacts;
	}

	public static partial class FrameLoop
	{
		/// <summary>Makes two objects touch: as the engine does, when both have a Collider and at
		/// least one a Rigidbody, each side's scripts get OnCollisionEnter(Collision) naming the other.</summary>
		public static void Collide(GameObject a, GameObject b)
		{
			Collider ca = a.GetComponent<Collider>(), cb = b.GetComponent<Collider>();
			if (ca == null || cb == null || a.GetComponent<Rigidbody>() == null && b.GetComponent<Rigidbody>() == null) return;
			Send(a, new Collision { contacts = new[] { new ContactPoint { otherCollider = cb } } });
			Send(b, new Collision { contacts = new[] { new ContactPoint { otherCollider = ca } } });
		}
		static void Send(GameObject go, Collision c)
		{
			if (!go.activeInHierarchy) return;
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) if (mb.enabled) Call(mb, "OnCollisionEnter", c, true);
		}
	}

	public class Mesh : Object { }

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class ParticleEmitter : Component
	{
		public float minSize, maxSize;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		/// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in FrameLoop.AllObjects())
					if (go.activeInHierarchy && go.tag == "MainCamera")
						foreach (Camera c in go.GetComponents<Camera>()) if (c.enabled) return c;
				return null;
			}
		}

		/// <summary>Pixels from the bottom left (the camera is orthographic); z is the distance in front of it.</summary>
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float aspect = (float)Screen.width / Screen.height;
			float nx = v.x / (orthographicSize * aspect), ny = v.y / orthographicSize;
			return new Vector3((nx + 1f) * 0.5f * Screen.width, (ny + 1f) * 0.5f * Screen.height, v.z);
		}
	}
}

// The scripts import UnityEngine.UI but use nothing from it; a namespace exists only through a type.
namespace UnityEngine.UI
{
	internal static class NamespaceMarker { }
}
