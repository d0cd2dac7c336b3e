// Stand-in for the Unity engine's game objects and components: a game object holds the
// components added to it; nothing else of the engine is modelled.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component
	{
		public GameObject gameObject { get; internal set; }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
	}

	public sealed class GameObject
	{
		private readonly List<Component> components_ = new List<Component>();

		public string name;

		public GameObject(string name)
		{
			this.name = name;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components_.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component component in components_)
			{
				if (component is T found)
				{
					return found;
				}
			}
			return null;
		}
	}
}
