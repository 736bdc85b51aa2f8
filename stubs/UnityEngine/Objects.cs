// A plain stand-in for the Unity engine (not the engine): its object model, only the members that
// src/ calls, with the engine's conventions where a job's result depends on them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public string name;
		private bool destroyed;
		
		// A destroyed component leaves its GameObject; a destroyed object compares equal to null.
		public static void Destroy(Object obj) {
			// Unity puts off the destruction until the end of the current frame; this stub marks
			// and detaches at once.
			obj.destroyed = true;
			if (obj is Component component)
				component.gameObject.components.Remove(component);
		}
		
		public static bool operator ==(Object a, Object b) {
			bool aIsNull = (object)a == null || a.destroyed, bIsNull = (object)b == null || b.destroyed;
			return aIsNull || bIsNull ? aIsNull == bIsNull : ReferenceEquals(a, b);
		}
		
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		
		public static implicit operator bool(Object obj) { return obj != null; }
		
		public override bool Equals(object other) { return base.Equals(other); }
		
		public override int GetHashCode() { return base.GetHashCode(); }
	}
	
	public class GameObject : Object {
		public int layer;
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component>();
		private bool activeSelf = true;
		
		public GameObject(string name) {
			this.name = name;
			transform = new Transform { gameObject = this };
		}
		
		// Attaches the script and runs its Awake and Start, as the engine does when it starts one.
		public T AddComponent<T>() where T : Component, new() {
			// Unity runs Start later, before the script's first frame update; this stub calls it
			// right after Awake, so both have run when AddComponent returns.
			T component = new T { gameObject = this };
			components.Add(component);
			foreach (string message in new[] { "Awake", "Start" })
				typeof(T).GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(component, null);
			return component;
		}
		
		public T GetComponent<T>() where T : Component {
			return components.Find(component => component is T) as T;
		}
		
		public GameObject gameObject { get { return this; } }
		
		public void SetActive(bool value) { activeSelf = value; }
		
		public bool activeInHierarchy {
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
	}
	
	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		
		public Transform transform { get { return gameObject.transform; } }
		
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
	}
	
	public class Behaviour : Component {
		public bool enabled = true;
	}
	
	public class MonoBehaviour : Behaviour { }
	
	public class BoxCollider : Component {
		public bool isTrigger;
	}
	
	public class Transform : Component {
		public Vector3 localPosition;
		private readonly List<Transform> children = new List<Transform>();
		private Transform parentTransform;
		
		public Transform parent {
			get { return parentTransform; }
			set {
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}
		
		// A direct child by name, else null.
		public Transform FindChild(string name) {
			return children.Find(child => child.gameObject.name == name);
		}
	}
	
	public class Font : Object { }
	
	public class Shader : Object {
		/// <summary>
		/// Any name gives a new shader here, where Unity gives null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}
	
	public class Material : Object {
		public Texture mainTexture;
		
		public Material(Shader shader) { name = shader.name; }
	}
	
	public record struct Vector2(float x, float y) {
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
	}
	
	public record struct Vector3(float x, float y, float z);
	
	public record struct Vector4(float x, float y, float z, float w);
	
	public record struct Color(float r, float g, float b, float a) {
		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
	}
	
	public record struct Rect(float x, float y, float width, float height);
	
	public static class Mathf {
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
	}
	
	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
	}
	
	public enum TextureFormat { RGB24 }
	
	public class WaitForEndOfFrame { }
}
