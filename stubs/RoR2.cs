// Stand-in for the game's own types (namespace RoR2), which can't be had here: the skin, model and
// catalog members the plug-in uses, the language strings, and the game's RailgunnerBody prefab
// built in memory with no art. The game's Apply methods are not inlined, so a detour holds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Rendering;

namespace RoR2
{
    public class SkinDef : ScriptableObject
    {
        public Sprite icon;
        public string nameToken;
        public GameObject rootObject;
        public SkinDef[] baseSkins = new SkinDef[0];
        public UnlockableDef unlockableDef;
        public GameObjectActivation[] gameObjectActivations = new GameObjectActivation[0];
        public CharacterModel.RendererInfo[] rendererInfos = new CharacterModel.RendererInfo[0];
        public MeshReplacement[] meshReplacements = new MeshReplacement[0];
        public MinionSkinReplacement[] minionSkinReplacements = new MinionSkinReplacement[0];
        public ProjectileGhostReplacement[] projectileGhostReplacements = new ProjectileGhostReplacement[0];

        // What the game's Awake readies is left out; the stand-in records only that it ran.
        public bool awoken;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Awake()
        {
            awoken = true;
        }

        /// <summary>
        /// Applies the base skins' parts, then this skin's own, to the model passed in: each part
        /// is found there by its path under the skin's rootObject.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Apply(GameObject modelObject)
        {
            foreach (SkinDef skin in baseSkins.Concat(new[] { this }))
            {
                foreach (GameObjectActivation activation in skin.gameObjectActivations)
                {
                    skin.Find(modelObject, activation.gameObject.transform).gameObject.SetActive(activation.shouldActivate);
                }
                foreach (MeshReplacement replacement in skin.meshReplacements)
                {
                    skin.Find(modelObject, replacement.renderer).GetComponent<SkinnedMeshRenderer>().sharedMesh = replacement.mesh;
                }
                CharacterModel.RendererInfo[] infos = skin.rendererInfos.ToArray();
                for (int i = 0; i < infos.Length; i++)
                {
                    infos[i].renderer = skin.Find(modelObject, infos[i].renderer).GetComponent<Renderer>();
                    infos[i].renderer.sharedMaterial = infos[i].defaultMaterial;
                }
                modelObject.GetComponent<CharacterModel>().baseRendererInfos = infos;
            }
        }

        private Transform Find(GameObject modelObject, Component part)
        {
            var path = new Stack<string>();
            for (Transform at = part.transform; at != rootObject.transform; at = at.parent)
            {
                path.Push(at.name);
            }
            Transform found = modelObject.transform;
            foreach (string name in path)
            {
                found = found.children.First(child => child.name == name);
            }
            return found;
        }

        public struct GameObjectActivation
        {
            public GameObject gameObject;
            public bool shouldActivate;
        }

        public struct MeshReplacement
        {
            public Renderer renderer;
            public Mesh mesh;
        }

        public struct MinionSkinReplacement
        {
        }

        public struct ProjectileGhostReplacement
        {
        }
    }

    public class UnlockableDef : ScriptableObject
    {
    }

    public class CharacterModel : MonoBehaviour
    {
        public RendererInfo[] baseRendererInfos = new RendererInfo[0];

        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
            public ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
        }
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins = new SkinDef[0];

        /// <summary>The game calls this when a body spawns, and when its skin is changed.</summary>
        public void ApplySkin(int skinIndex) => skins[skinIndex].Apply(gameObject);
    }

    public enum BodyIndex
    {
        None = -1,
    }

    public class ResourceAvailability
    {
        private Action onAvailable;
        private bool available;

        public void CallWhenAvailable(Action callback)
        {
            if (available)
            {
                callback();
            }
            else
            {
                onAvailable += callback;
            }
        }

        /// <summary>The game calls this once the catalog is loaded.</summary>
        public void MakeAvailable()
        {
            available = true;
            onAvailable?.Invoke();
            onAvailable = null;
        }
    }

    public static class BodyCatalog
    {
        /// <summary>
        /// Only the Railgunner body is held, and it is built when the type initialises, so its
        /// index is 0 and FindBodyPrefab finds it even before availability is made available. The
        /// game's catalog holds every body and is filled while the game loads.
        /// </summary>
        private static readonly GameObject[] bodyPrefabs = { MakeRailgunnerBody() };

        public static readonly ResourceAvailability availability = new ResourceAvailability();

        public static SkinDef[][] skins = bodyPrefabs.Select(body => body.GetComponent<ModelLocator>().modelTransform.GetComponent<ModelSkinController>().skins).ToArray();

        public static GameObject FindBodyPrefab(string bodyName) => bodyPrefabs.FirstOrDefault(body => body.name == bodyName);

        public static BodyIndex FindBodyIndex(GameObject bodyPrefab) => (BodyIndex)Array.IndexOf(bodyPrefabs, bodyPrefab);

        /// <summary>
        /// The game's Railgunner: 22 renderers, the first five skinned ones sharing the armature's
        /// bones, listed parents first from ROOT with the head ending the list; a default skin.
        /// </summary>
        private static GameObject MakeRailgunnerBody()
        {
            var body = new GameObject("RailgunnerBody");
            var model = new GameObject("mdlRailGunner");
            model.transform.SetParent(body.transform);
            body.AddComponent<ModelLocator>().modelTransform = model.transform;
            CharacterModel characterModel = model.AddComponent<CharacterModel>();
            ModelSkinController skinController = model.AddComponent<ModelSkinController>();

            var material = new Material { name = "matRailgunner", shader = Addressables.LoadAssetAsync<Shader>("RoR2/Base/Shaders/HGStandard.shader").WaitForCompletion() };
            for (int i = 0; i < 22; i++)
            {
                var part = new GameObject("RailgunnerMesh" + i);
                part.transform.SetParent(model.transform);
                Renderer renderer = i < 5 ? part.AddComponent<SkinnedMeshRenderer>() : (Renderer)part.AddComponent<MeshRenderer>();
                renderer.sharedMaterial = material;
            }

            var armature = new GameObject("RailGunnerArmature");
            armature.transform.SetParent(model.transform);
            var bones = new List<Transform> { armature.transform };
            foreach (string bone in new[] { "ROOT:RailGunnerArmature", "base:ROOT", "pelvis:base", "thigh.l:pelvis", "calf.l:thigh.l", "thigh.r:pelvis", "calf.r:thigh.r", "stomach:base", "chest:stomach", "upper_arm.l:chest", "upper_arm.r:chest", "neck:chest", "head:neck" })
            {
                string[] names = bone.Split(':');
                bones.Add(new GameObject(names[0]).transform);
                bones.Last().SetParent(bones.First(parent => parent.name == names[1]));
            }
            Transform[] boneList = bones.Skip(1).ToArray();
            foreach (SkinnedMeshRenderer renderer in model.GetComponentsInChildren<SkinnedMeshRenderer>(true))
            {
                renderer.bones = boneList;
                renderer.sharedMesh = new Mesh { name = renderer.name };
            }

            SkinDef defaultSkin = ScriptableObject.CreateInstance<SkinDef>();
            defaultSkin.name = "skinRailgunnerDefault";
            defaultSkin.nameToken = "RAILGUNNER_DEFAULT_SKIN_NAME";
            defaultSkin.rootObject = model;
            Renderer[] renderers = model.GetComponentsInChildren<Renderer>(true);
            defaultSkin.gameObjectActivations = renderers.Select(r => new SkinDef.GameObjectActivation { gameObject = r.gameObject, shouldActivate = true }).ToArray();
            defaultSkin.rendererInfos = renderers.Select(r => new CharacterModel.RendererInfo { renderer = r, defaultMaterial = r.sharedMaterial, defaultShadowCastingMode = ShadowCastingMode.On }).ToArray();
            defaultSkin.meshReplacements = renderers.OfType<SkinnedMeshRenderer>().Select(r => new SkinDef.MeshReplacement { renderer = r, mesh = r.sharedMesh }).ToArray();
            characterModel.baseRendererInfos = defaultSkin.rendererInfos;
            // The body gets only this default skin, while the game's Railgunner also has a mastery
            // skin.
            skinController.skins = new[] { defaultSkin };
            return body;
        }
    }

    public class Language
    {
        private readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        /// <summary>(Re)loads the game's own strings, dropping any set since.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadStrings()
        {
            strings.Clear();
            strings["RAILGUNNER_DEFAULT_SKIN_NAME"] = "Default";
        }

        public void SetStringByToken(string token, string localizedString) => strings[token] = localizedString;

        public string GetLocalizedStringByToken(string token) => strings.TryGetValue(token, out string text) ? text : token;
    }
}
