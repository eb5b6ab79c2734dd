// A stand-in for Unity's engine: objects, the scene they live in, and Instantiate with Unity's copying rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public string name;

		/// <summary>
		/// This stub copies only public instance fields and accepts only a GameObject, unlike
		/// Unity, which also copies private serialized fields and takes any Object.
		/// </summary>
		public static Object Instantiate(Object original) {
			var copies = new Dictionary<Object, Object>();
			var copy = Copy((GameObject)original, copies);
			copy.name = original.name + "(Clone)";
			foreach (var pair in copies.Where(p => p.Key is Component)) {
				foreach (var field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
					var value = field.GetValue(pair.Key);
					field.SetValue(pair.Value, value is Object inside && copies.ContainsKey(inside) ? copies[inside] : value);
				}
			}
			return copy;
		}

		static GameObject Copy(GameObject original, Dictionary<Object, Object> copies) {
			var copy = new GameObject(original.name);
			copy.SetActive(original.activeSelf);
			copies[original] = copy;
			copies[original.transform] = copy.transform;
			foreach (var component in original.components) {
				copies[component] = copy.Add((Component)Activator.CreateInstance(component.GetType()));
			}
			foreach (Transform child in original.transform) {
				Copy(child.gameObject, copies).transform.SetParent(copy.transform);
			}
			return copy;
		}

		/// <summary>
		/// Removal here is immediate, while Unity destroys at the end of the current frame.
		/// </summary>
		public static void Destroy(Object obj) {
			var gameObject = (GameObject)obj;
			gameObject.transform.SetParent(null);
			foreach (Transform child in gameObject.transform) {
				Destroy(child.gameObject);
			}
			GameObject.scene.Remove(gameObject);
		}
	}

	public class GameObject : Object {
		internal static List<GameObject> scene = new List<GameObject>();
		internal List<Component> components = new List<Component>();

		public Transform transform { get; }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get; private set; } = true;

		public GameObject(string name) {
			this.name = name;
			transform = new Transform { gameObject = this };
			scene.Add(this);
		}

		internal Component Add(Component component) {
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T AddComponent<T>() where T : Component, new() {
			return (T)Add(new T());
		}

		public T GetComponent<T>() {
			return components.OfType<T>().FirstOrDefault();
		}

		public void SetActive(bool value) {
			activeSelf = value;
		}

		// Calls the method, private ones too, on each component: how the host delivers OnMouseDown.
		public void SendMessage(string methodName) {
			foreach (var component in components.ToList()) {
				component.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(component, null);
			}
		}

		/// <summary>
		/// This finds inactive objects too, unlike Unity's Find, which returns only active ones.
		/// </summary>
		public static GameObject Find(string name) {
			return scene.Find(g => g.name == name);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}
	}

	public class MonoBehaviour : Component {
	}

	public class Transform : Component, IEnumerable {
		public Vector3 position;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Quaternion rotation = new Quaternion { w = 1 };
		Transform parent;
		List<Transform> children = new List<Transform>();

		// Turns by the z angle, as Unity does: multiplying by its quaternion in floats. The scripts turn cells about z only.
		public void Rotate(float x, float y, float z) {
			float half = z * System.MathF.PI / 360;
			rotation = rotation * new Quaternion { z = System.MathF.Sin(half), w = System.MathF.Cos(half) };
		}

		public void SetParent(Transform parent) {
			this.parent?.children.Remove(this);
			this.parent = parent;
			parent?.children.Add(this);
		}

		public IEnumerator GetEnumerator() {
			return children.ToList().GetEnumerator();
		}
	}
}
