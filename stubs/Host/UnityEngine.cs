// Stand-in for UnityEngine, which can't run outside the game: only the members that the plug-in
// and the start use, with the Awake and OnDestroy messages sent as the engine sends them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        public static void Destroy(Object obj)
        {
            (obj as MonoBehaviour)?.SendLifecycleMessage("OnDestroy");
        }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            return (ScriptableObject)Activator.CreateInstance(type);
        }
    }

    public class Component : Object
    {
    }

    public class MonoBehaviour : Component
    {
        // The engine finds a lifecycle method by its name, private or not, and skips it when absent.
        internal void SendLifecycleMessage(string methodName)
        {
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            components.Add(component);
            (component as MonoBehaviour)?.SendLifecycleMessage("Awake");
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }
    }
}
