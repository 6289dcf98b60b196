// Stand-in for the Unity engine (UnityEngine), which can't be had here: only the members the
// plug-in calls and the host's part needs. Objects live in memory with no scene, frames or
// rendering; Destroy takes effect at once instead of at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine
{
    public class Object
    {
        private const BindingFlags AllFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private string objectName;
        private bool destroyed;

        public virtual string name
        {
            get => destroyed ? throw new MissingReferenceException($"The object of type '{GetType().Name}' has been destroyed but you are still trying to access it.") : objectName;
            set => objectName = value;
        }

        public static implicit operator bool(Object obj) => !(obj is null) && !obj.destroyed;

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aAlive = a, bAlive = b;
            return aAlive && bAlive ? ReferenceEquals(a, b) : aAlive == bAlive;
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, true);

        /// <summary>
        /// Copies a GameObject's whole hierarchy with its components. References from the copied
        /// components to objects inside the copied hierarchy point at the copies; others, such as
        /// assets, stay shared.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            var copies = new Dictionary<Object, Object>();
            // Only a GameObject can be copied here, and any other original throws at this cast.
            // Unity can also copy a component, where it copies the component's whole GameObject
            // and returns the copied component. It also copies a ScriptableObject or other asset
            // on its own.
            GameObject copy = CopyHierarchy((GameObject)(Object)original, copies);
            foreach (Component component in copies.Values.OfType<Component>().Where(c => !(c is Transform)))
            {
                for (Type type = component.GetType(); type != null; type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(AllFields))
                    {
                        field.SetValue(component, Remap(field.GetValue(component), copies));
                    }
                }
            }
            copy.name = original.name + "(Clone)";
            copy.transform.SetParent(parent, worldPositionStays);
            return (T)(Object)copy;
        }

        private static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(source.name) { activeSelf = source.activeSelf };
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            foreach (Component component in source.components.Where(c => !(c is Transform)))
            {
                // MemberwiseClone copies every field, including private and unserialised ones, and
                // no Awake or OnEnable runs on the copy. Unity copies only serialised fields, then
                // calls Awake and OnEnable on the copied behaviours of active objects.
                var componentCopy = (Component)component.MemberwiseClone();
                componentCopy.gameObject = copy;
                copy.components.Add(componentCopy);
                copies[component] = componentCopy;
            }
            foreach (Transform child in source.transform.children)
            {
                CopyHierarchy(child.gameObject, copies).transform.SetParent(copy.transform);
            }
            return copy;
        }

        private static object Remap(object value, Dictionary<Object, Object> copies)
        {
            switch (value)
            {
                case Object obj:
                    return copies.TryGetValue(obj, out Object copy) ? copy : obj;
                case Array array:
                    var arrayCopy = (Array)array.Clone();
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(Remap(array.GetValue(i), copies), i);
                    }
                    return arrayCopy;
                case IList list when list.GetType().IsGenericType:
                    var listCopy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list)
                    {
                        listCopy.Add(Remap(item, copies));
                    }
                    return listCopy;
                case ValueType _ when !value.GetType().IsPrimitive && !value.GetType().IsEnum:
                    foreach (FieldInfo field in value.GetType().GetFields(AllFields))
                    {
                        field.SetValue(value, Remap(field.GetValue(value), copies));
                    }
                    return value;
                default:
                    return value;
            }
        }

        public static void Destroy(Object obj)
        {
            if (!obj)
            {
                return;
            }
            obj.destroyed = true;
            if (obj is GameObject gameObject)
            {
                gameObject.transform.SetParent(null);
                gameObject.components.ForEach(component => component.destroyed = true);
                gameObject.transform.children.ToList().ForEach(child => Destroy(child.gameObject));
            }
            else if (obj is Component component)
            {
                // Destroying a Transform here only drops it from its object's components, whereas
                // Unity refuses to destroy a Transform and logs an error.
                component.gameObject.components.Remove(component);
            }
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message)
        {
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public bool activeSelf { get; internal set; } = true;

        /// <summary>
        /// Only the flag changes here, and no OnEnable or OnDisable is called, as Unity would call
        /// on the object's behaviours.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>Depth first: this object's components, then each child's in order.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeSelf)
            {
                return new T[0];
            }
            return components.OfType<T>()
                .Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>(includeInactive)))
                .ToArray();
        }

        /// <summary>Calls the named method on every component that has one, as Unity calls Start.</summary>
        public void SendMessage(string methodName)
        {
            foreach (Component component in components.ToList())
            {
                // A method that no component has is skipped in silence here, whereas Unity's
                // SendMessage by default logs an error when nothing receives the message.
                component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// A transform with no parent gives 0 here, whereas in Unity it gives its place among the
        /// scene's root objects.
        /// </summary>
        public int GetSiblingIndex() => parent is null ? 0 : parent.children.IndexOf(this);

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class ScriptableObject : Object
    {
        /// <summary>Calls the new object's Awake, as Unity does.</summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            var instance = new T();
            // Only Awake is called here, whereas Unity's CreateInstance calls OnEnable after Awake
            // as well.
            typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(instance, null);
            return instance;
        }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones = new Transform[0];
        public Mesh sharedMesh;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Material : Object
    {
        public Shader shader;
    }

    public class Shader : Object
    {
    }

    public class Mesh : Object
    {
    }

    public class Sprite : Object
    {
    }

    /// <summary>
    /// Reads the plug-in's placeholder bundle: one asset name a line, its kind by its extension,
    /// and under a prefab, lines starting with a tab that give a chain of bones below its root.
    /// Lines starting with # are comments.
    /// </summary>
    public class AssetBundle : Object
    {
        private static readonly Dictionary<string, Func<Object>> kinds = new Dictionary<string, Func<Object>>
        {
            { ".mat", () => new Material() },
            { ".png", () => new Sprite() },
            { ".mesh", () => new Mesh() },
            { ".prefab", () => new GameObject(null) },
        };

        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromStream(Stream stream)
        {
            var bundle = new AssetBundle();
            Object asset = null;
            using (var reader = new StreamReader(stream))
            {
                for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                {
                    if (line.StartsWith("\t"))
                    {
                        Transform bone = ((GameObject)asset).transform;
                        foreach (string boneName in line.Trim().Split('/'))
                        {
                            bone = bone.children.FirstOrDefault(child => child.name == boneName) ?? AddBone(bone, boneName);
                        }
                    }
                    else if (line.Length > 0 && !line.StartsWith("#"))
                    {
                        asset = kinds[Path.GetExtension(line)]();
                        asset.name = Path.GetFileNameWithoutExtension(line.Substring(line.LastIndexOfAny(new[] { '/', '\\' }) + 1));
                        bundle.assets.Add(line, asset);
                    }
                }
            }
            return bundle;
        }

        private static Transform AddBone(Transform parent, string boneName)
        {
            Transform bone = new GameObject(boneName).transform;
            bone.SetParent(parent);
            return bone;
        }

        public T LoadAsset<T>(string name) where T : Object => assets.TryGetValue(name, out Object asset) ? asset as T : null;
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public class AnimationCurve
    {
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly,
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        // The game's addressable assets, by key.
        private static readonly Dictionary<object, Object> gameAssets = new Dictionary<object, Object>
        {
            { "RoR2/Base/Shaders/HGStandard.shader", new Shader { name = "HGStandard" } },
        };

        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) where T : Object
        {
            gameAssets.TryGetValue(key, out Object asset);
            return new AsyncOperationHandle<T>(asset as T);
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<TObject>
    {
        private readonly TObject result;

        internal AsyncOperationHandle(TObject result)
        {
            this.result = result;
        }

        public TObject WaitForCompletion() => result;
    }
}
