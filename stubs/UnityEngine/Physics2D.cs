// Stand-in for Unity's 2D physics: Rigidbody2D with plain integration (gravity, velocity, impulses,
// drag), box and circle colliders with a floor for words to fall, settle and move, and Collision2D.
// A falling body lands on the top of a solid box collider that has no body of its own (the ground):
// OnCollisionEnter2D on landing, OnCollisionExit2D when it leaves that top or stops being dynamic.
// Triggers: OnTriggerEnter2D when a trigger collider starts to overlap another (one of them on a Rigidbody2D).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode2D { Force, Impulse }
	public enum RigidbodyType2D { Dynamic, Kinematic, Static }

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity, gravityScale = 1f, drag, angularDrag = 0.05f, mass = 1f;
		public bool isKinematic, simulated = true, freezeRotation;
		public RigidbodyType2D bodyType { get { return isKinematic ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; } set { isKinematic = value != RigidbodyType2D.Dynamic; } }
		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			velocity += mode == ForceMode2D.Impulse ? force / mass : force / mass * Time.fixedDeltaTime;
		}
		public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force) { angularVelocity += torque / mass; }
		public Vector2 position { get { return transform.position; } set { transform.position = value; } }
		public float rotation { get { return transform.eulerAngles.z; } set { transform.eulerAngles = new Vector3(0, 0, value); } }
		public void MoveRotation(float angle) { rotation = angle; }
		public void MovePosition(Vector2 p) { transform.position = new Vector3(p.x, p.y, transform.position.z); }
		public bool IsSleeping() { return velocity.sqrMagnitude < 1e-4f; }
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		public Rigidbody2D attachedRigidbody { get { return GetComponent<Rigidbody2D>(); } }
	}
	public class BoxCollider2D : Collider2D { public Vector2 size = Vector2.one; }
	public class CircleCollider2D : Collider2D { public float radius = 0.5f; }

	public class Collision2D
	{
		public GameObject gameObject { get; internal set; }
		public Collider2D collider { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Rigidbody2D rigidbody { get { return gameObject.GetComponent<Rigidbody2D>(); } }
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0, -9.81f);
		/// <summary>The height below which dynamic bodies rest (the ground of the play area), in world units.</summary>
		public static float floor = float.NegativeInfinity;

		static readonly Dictionary<Rigidbody2D, BoxCollider2D> contacts = new Dictionary<Rigidbody2D, BoxCollider2D>();

		internal static void Step(float dt)
		{
			foreach (Rigidbody2D gone in contacts.Keys.Where(k => k.destroyed).ToList()) contacts.Remove(gone);
			var live = Engine.Live.Where(g => g.activeInHierarchy).ToList();
			var grounds = live.SelectMany(g => g.components.OfType<BoxCollider2D>()).Where(c => c.enabled && !c.isTrigger && !c.gameObject.components.OfType<Rigidbody2D>().Any()).ToList();
			foreach (Rigidbody2D rb in live.SelectMany(g => g.components.OfType<Rigidbody2D>()).ToList())
			{
				contacts.TryGetValue(rb, out BoxCollider2D touching);
				if (!rb.simulated || rb.isKinematic) { if (touching != null) Leave(rb, touching); continue; }
				rb.velocity += gravity * rb.gravityScale * dt;
				rb.velocity *= 1f / (1f + rb.drag * dt);
				Vector3 old = rb.transform.position, p = old + (Vector3)(rb.velocity * dt);
				if (p.y < floor) { p.y = floor; rb.velocity = new Vector2(rb.velocity.x * 0.8f, 0); }
				BoxCollider2D ground = grounds.FirstOrDefault(c => Top(c) <= old.y + 0.01f && p.y <= Top(c) + 0.01f && Mathf.Abs(p.x - c.transform.position.x - c.offset.x) <= c.size.x / 2);
				if (ground != null) { p.y = Top(ground); rb.velocity = new Vector2(rb.velocity.x * 0.8f, 0); }
				rb.transform.position = p;
				if (!rb.freezeRotation && rb.angularVelocity != 0) rb.transform.Rotate(0, 0, rb.angularVelocity * dt);
				if (touching != null && touching != ground) Leave(rb, touching);
				if (ground != null && touching != ground)
				{
					contacts[rb] = ground;
					rb.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = ground.gameObject, collider = ground }, SendMessageOptions.DontRequireReceiver);
				}
			}
			var cols = Engine.Live.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					Collider2D a = cols[i], b = cols[j];
					if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger) || !HasBody(a) && !HasBody(b) || !Overlap(a, b)) continue;
					now.Add((a, b));
					if (triggering.Contains((a, b))) continue;
					a.gameObject.SendMessage("OnTriggerEnter2D", b, SendMessageOptions.DontRequireReceiver);
					b.gameObject.SendMessage("OnTriggerEnter2D", a, SendMessageOptions.DontRequireReceiver);
				}
			triggering = now;
		}

		static HashSet<(Collider2D, Collider2D)> triggering = new HashSet<(Collider2D, Collider2D)>();
		static bool HasBody(Collider2D c) { return c.gameObject.components.OfType<Rigidbody2D>().Any(); }
		static Vector2 Extent(Collider2D c)
		{
			Vector2 size = c is BoxCollider2D box ? box.size : c is CircleCollider2D circle ? Vector2.one * (2 * circle.radius) : Vector2.zero;
			return new Vector2(size.x * c.transform.lossyScale.x, size.y * c.transform.lossyScale.y) / 2;
		}
		static bool Overlap(Collider2D a, Collider2D b)
		{
			Vector2 d = (Vector2)(a.transform.position - b.transform.position) + a.offset - b.offset, e = Extent(a) + Extent(b);
			return Mathf.Abs(d.x) <= e.x && Mathf.Abs(d.y) <= e.y;
		}

		static float Top(BoxCollider2D c) { return c.transform.position.y + c.offset.y + c.size.y / 2; }

		static void Leave(Rigidbody2D rb, BoxCollider2D ground)
		{
			contacts.Remove(rb);
			rb.gameObject.SendMessage("OnCollisionExit2D", new Collision2D { gameObject = ground.gameObject, collider = ground }, SendMessageOptions.DontRequireReceiver);
		}
	}
}
