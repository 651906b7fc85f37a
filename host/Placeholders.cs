// The generic filler: after a scene builder has wired what matters, every still-empty inspector
// field of the scene's objects and prefabs gets what Unity would have there (an empty string,
// list or array, a new [Serializable] record) or, for art, a blank placeholder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Placeholders
{
	/// <summary>Set HOST_DEBUG=1 to see the game-script fields the filler leaves empty.</summary>
	public static bool debug = Environment.GetEnvironmentVariable("HOST_DEBUG") == "1";

	/// <summary>Runtime references that are empty in the scene file and set by code.</summary>
	static readonly HashSet<string> runtimeOnly = new HashSet<string> { "hero", "target", "transform1", "transform2" };

	/// <summary>A one-quad mesh (vertices, uv and triangles), so code that samples a mesh has one.
	/// A new one each time: the stand-in's MeshFilter.mesh does not copy.</summary>
	public static Mesh QuadMesh()
	{
		var quad = new Mesh();
		quad.name = "Placeholder Quad";
		quad.vertices = new Vector3[] { new Vector3(-0.5f, 0, -0.5f), new Vector3(0.5f, 0, -0.5f), new Vector3(0.5f, 0, 0.5f), new Vector3(-0.5f, 0, 0.5f) };
		quad.uv = new Vector2[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
		quad.triangles = new int[] { 0, 2, 1, 0, 3, 2 };
		return quad;
	}

	public static Material BlankMaterial() { return new Material(Shader.Find("Diffuse")); }
	public static Texture2D BlankTexture(int w = 4, int h = 4) { return new Texture2D(w, h); }
	/// <summary>A silent clip of the given length in seconds.</summary>
	public static AudioClip SilentClip(string name = "blank", float seconds = 0.1f)
	{
		return AudioClip.Create(name, Mathf.Max(1, (int)(44100 * seconds)), 1, 44100, false);
	}

	/// <summary>Fills every object reachable from the roots (their children, and the objects and
	/// prefabs their fields point at).</summary>
	public static void Fill(IEnumerable<GameObject> roots)
	{
		var queue = new Queue<GameObject>();
		var seen = new HashSet<GameObject>();
		foreach (var r in roots) if (r != null && seen.Add(r)) queue.Enqueue(r);
		while (queue.Count > 0)
		{
			GameObject go = queue.Dequeue();
			if (go == null) continue;
			foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
				if (t.gameObject != go && seen.Add(t.gameObject)) queue.Enqueue(t.gameObject);
			foreach (Component c in go.GetComponents<Component>())
			{
				if (c == null || c is Transform) continue;
				FillObject(c, c.GetType(), go, 0, found =>
				{
					if (found != null && seen.Add(found)) queue.Enqueue(found);
				});
			}
		}
	}

	static bool IsSerialized(FieldInfo f)
	{
		if (f.IsStatic || f.IsInitOnly || f.IsLiteral) return false;
		if (f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
		if (f.IsPublic) return true;
		foreach (var a in f.GetCustomAttributes(false)) if (a.GetType().Name == "SerializeField") return true;
		return false;
	}

	static bool HiddenInInspector(FieldInfo f)
	{
		foreach (var a in f.GetCustomAttributes(false)) if (a.GetType().Name == "HideInInspectorAttribute" || a.GetType().Name == "HideInInspector") return true;
		return false;
	}

	/// <summary>A [Serializable] plain class of the game or the stubs, which Unity creates in every field.</summary>
	static bool IsRecord(Type t)
	{
		return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray
			&& t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
			&& t.GetConstructor(Type.EmptyTypes) != null && t.Namespace == null;
	}

	static void FillObject(object target, Type type, GameObject owner, int depth, Action<GameObject> follow)
	{
		for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
		{
			bool engineType = t.Namespace == "UnityEngine";
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!IsSerialized(f)) continue;
				// Engine components: only their mesh and clip (a renderer's camera target stays empty).
				if (engineType && f.FieldType != typeof(Mesh) && f.FieldType != typeof(AudioClip)) continue;
				object v;
				try { v = f.GetValue(target); } catch { continue; }
				Type ft = f.FieldType;
				bool hidden = HiddenInInspector(f);
				if (v != null && !(v is Object uo && uo == null))
				{
					// Already wired: follow references, fill records and the elements of arrays.
					if (v is GameObject g) follow(g);
					else if (v is Component c) follow(c.gameObject);
					else if (v is IList list && !(v is string))
					{
						for (int i = 0; i < list.Count; i++)
						{
							object e = list[i];
							if (e is GameObject eg) follow(eg);
							else if (e is Component ec && ec != null) follow(ec.gameObject);
							else if (e != null && IsRecord(e.GetType()) && depth < 4) FillObject(e, e.GetType(), owner, depth + 1, follow);
						}
					}
					else if (IsRecord(ft) && depth < 4) FillObject(v, v.GetType(), owner, depth + 1, follow);
					continue;
				}
				object made = null;
				if (ft == typeof(string)) made = "";
				else if (ft.IsArray && ft.GetArrayRank() == 1)
				{
					Type et = ft.GetElementType();
					int n = (!hidden && Fillable(et, f.Name)) ? 2 : 0;
					Array arr = Array.CreateInstance(et, n);
					for (int i = 0; i < n; i++) arr.SetValue(Make(et, f.Name + " " + i, owner, depth, follow), i);
					made = arr;
				}
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) made = Activator.CreateInstance(ft);
				else if (IsRecord(ft))
				{
					if (depth < 4)
					{
						made = Activator.CreateInstance(ft);
						FillObject(made, ft, owner, depth + 1, follow);
					}
				}
				else if (!hidden && !runtimeOnly.Contains(f.Name) && Fillable(ft, f.Name)) made = Make(ft, f.Name, owner, depth, follow);
				else if (debug && typeof(Object).IsAssignableFrom(ft) && !hidden && !runtimeOnly.Contains(f.Name))
					Console.Error.WriteLine("[host] left empty: " + type.Name + "." + f.Name + " (" + ft.Name + ") on " + owner.name);
				if (made != null) f.SetValue(target, made);
			}
		}
	}

	/// <summary>Types the filler can make: art assets, blank prefabs and engine or widget components
	/// (not the game's own scripts, which the builders wire).</summary>
	static bool Fillable(Type t, string field)
	{
		if (t == typeof(Material) || t == typeof(Texture) || t == typeof(Texture2D) || t == typeof(AudioClip)
			|| t == typeof(GUIStyle) || t == typeof(AnimationCurve) || t == typeof(Mesh) || t == typeof(GameObject)) return true;
		if (!typeof(Component).IsAssignableFrom(t)) return false;
		if (typeof(Collider).IsAssignableFrom(t) || typeof(Rigidbody).IsAssignableFrom(t)) return false;
		if (typeof(MonoBehaviour).IsAssignableFrom(t)) return t.Assembly != typeof(GodControl).Assembly && !t.IsAbstract;
		return true;
	}

	static readonly HashSet<Type> sameObject = new HashSet<Type> {
		typeof(AudioSource), typeof(AudioLowPassFilter), typeof(AudioHighPassFilter), typeof(AudioChorusFilter), typeof(AudioListener) };

	static object Make(Type t, string name, GameObject owner, int depth, Action<GameObject> follow)
	{
		if (t == typeof(Material)) return BlankMaterial();
		if (t == typeof(Texture) || t == typeof(Texture2D)) return BlankTexture();
		if (t == typeof(AudioClip)) return SilentClip(name);
		if (t == typeof(GUIStyle)) return new GUIStyle();
		if (t == typeof(AnimationCurve)) return AnimationCurve.Linear(0, 0, 1, 1);
		if (t == typeof(Mesh)) return QuadMesh();
		if (t == typeof(GameObject))
		{
			GameObject p = Engine.CreatePrefab(name);
			return p;
		}
		if (sameObject.Contains(t)) return owner.AddComponent(t);
		// Any other component lives on a child named after the field, so that instantiating it
		// clones only that child.
		var child = new GameObject(name);
		child.transform.parent = owner.transform;
		child.transform.localPosition = Vector3.zero;
		child.layer = owner.layer;
		if (t == typeof(Transform)) return child.transform;
		if (t == typeof(Renderer) || t == typeof(MeshRenderer))
		{
			child.AddComponent<MeshFilter>().sharedMesh = QuadMesh();
			return child.AddComponent<MeshRenderer>();
		}
		Component made = child.AddComponent(t);
		if (t == typeof(ParticleSystem)) child.AddComponent<MeshRenderer>();
		follow(child);
		return made;
	}
}
