/*
 * Adds two extra Railgunner skins through a BepInEx plugin and attaches physics-driven accessory
 * bones to any model wearing either of them. At startup it loads an embedded asset bundle, moves
 * the bundle's materials onto the game's HGStandard shader, hooks SkinDef.Apply and
 * Language.LoadStrings, and builds three accessory templates. Once the body catalog is ready, it
 * builds both SkinDefs and appends them to the Railgunner's skin list. Whenever a skin is applied,
 * the hook compares it with SkinDef1 and SkinDef2. A model receiving one of them gets a fresh copy
 * of each template, with bones spliced into its skinned renderers and a DynamicBone attached. A
 * model switching to any other skin has those copies torn down, and the static ModifiedObjects
 * dictionary keeps each model paired with the record of what was added to it.
 */
using BepInEx;
using BepInEx.Logging;

using MonoMod.RuntimeDetour;
using MonoMod.RuntimeDetour.HookGen;
using RoR2;
using UnityEngine;
using RuneFoxMods;
using UnityEngine.AddressableAssets;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RisqueRailgunner12G
{
    /// <summary>
    /// Registers the class with BepInEx under this GUID, display name and version, which is how the
    /// component comes to exist and Start gets called.
    /// </summary>
    [BepInPlugin("com.alriVia.RisqueRailgunner12G", "Risque Railgunner ZALMELIO", "1.0.0")]
    public class RisqueRailgunner12GPlugin : BaseUnityPlugin
	{
        /// <summary>
        /// Number of times BeforeStart installs the SkinDef.Apply hook.
        /// </summary>
        public static int skinCount = 2;
        /// <summary>
        /// Templates filled by AfterStart. ApplySkinModifications only ever passes clones of them
        /// to ApplyModification, so the templates themselves never receive instance, armature or
        /// DynamicBone references.
        /// </summary>
        private static List<Modification> ModificationList = new List<Modification>();

        /// <summary>
        /// These three fields hold the same objects that AfterStart adds to ModificationList.
        /// </summary>
        private Modification ModButtPhy;
        private Modification ModAntennaShortPhy;
        private Modification ModAntennaLongPhy;

        /// <summary>
        /// Maps each model carrying accessories to the record of what was added to it. An entry is
        /// added when accessories are applied, and removed when they are cleared or when the model
        /// is found destroyed.
        /// </summary>
        private static Dictionary<GameObject, AppliedModifications> ModifiedObjects = new Dictionary<GameObject, AppliedModifications>();

        /// <summary>
        /// Written with the most recent model passed to ApplySkinModifications.
        /// </summary>
        private static GameObject LastModelObject;

        /// <summary>
        /// Set only after the first added skin is fully built. SkinDefApply compares by reference
        /// against it, so if building fails it stays null and matches no applied skin.
        /// </summary>
        public static SkinDef SkinDef1 { get; private set; }

        public static SkinDef SkinDef2 { get; private set; }

        /// <summary>
        /// Runs the game's apply first, so meshes and activations are already in place, then picks
        /// one of three cases. Another skin on a modded model clears it. One of the two added skins
        /// on an unmodded model applies the accessories. One of the two added skins on an already
        /// modded model changes nothing, so switching between the two added skins keeps the same
        /// accessories. With the hook installed twice, this body runs twice per apply, and
        /// whichever pass runs second finds the state already matching and does nothing.
        /// </summary>
        private static void SkinDefApply(Action<SkinDef, GameObject> orig, SkinDef self, GameObject modelObject)
        {
            orig(self, modelObject);
            // Purged before the lookup so entries for destroyed models do not accumulate.
            RemoveInvalidModelObjects();
            // modifications stays null when this model has no accessories recorded.
            ModifiedObjects.TryGetValue(modelObject, out AppliedModifications modifications);
            try
            {
                if (self != SkinDef1 && self != SkinDef2)
                {
                    if (modifications != null)
                    {
                        ClearSkinModifications(modelObject, modifications);
                    }
                    return;
                }
                // An existing entry means this model already carries the accessories, so nothing
                // is added a second time.
                if (modifications == null)
                {
                    modifications = new AppliedModifications();
                    // The entry is added before any accessory is built, so if
                    // ApplySkinModifications throws partway, whatever was already recorded is
                    // still cleared on a later switch to another skin.
                    ModifiedObjects.Add(modelObject, modifications);
                    ApplySkinModifications(modelObject, modifications);
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so a failed accessory never interrupts the skin
                // change that orig has already completed.
                InstanceLogger.LogWarning("An error occured while adding accessories to a skin");
                InstanceLogger.LogError(e);
            }
        }
        private static void RemoveInvalidModelObjects()
        {
            // Unity's bool conversion is false for destroyed objects. ToList snapshots the
            // matching keys so Remove does not alter the collection being enumerated.
            foreach (GameObject modelObject in ModifiedObjects.Keys.Where(el => !el).ToList())
            {
                ModifiedObjects.Remove(modelObject);
            }
        }

        /// <summary>
        /// Base-model copies are popped newest first because each removes its bone range by the
        /// index recorded at insertion. Example: A inserts 3 bones at 20, then B inserts 4 bones at
        /// 10, which moves A's bones to 24. Popping B first removes 10..13, and A is back at 20,
        /// where its index says.
        /// </summary>
        private static void ClearSkinModifications(GameObject modelObject, AppliedModifications modifications)
        {
            while (modifications.BaseModelModifications.Count != 0)
            {
                Modification modification = modifications.BaseModelModifications.Pop();
                clearModification(modification, modelObject, modifications);
            }
            // Every modification is also in AllModifications, and clearModification removes it
            // from there. Base ones were already removed in the loop above, so this loop only
            // handles the rest. It ends once clearModification has emptied the list.
            while (modifications.AllModifications.Count != 0)
            {
                clearModification(modifications.AllModifications[0], modelObject, modifications);
            }
            // Dropping the entry lets a later switch back to an added skin apply fresh copies.
            ModifiedObjects.Remove(modelObject);
        }

        /// <summary>
        /// Runs once per model object and records it in LastModelObject. Each model gets its own
        /// copy of every modification, so clearing one model leaves the others' accessories alone.
        /// </summary>
        private static void ApplySkinModifications(GameObject modelObject, AppliedModifications modifications)
        {
            // One CharacterModel is shared by every copy, and each copy appends its renderer infos
            // to it.
            var characterModel = modelObject.GetComponent<CharacterModel>();
            LastModelObject = modelObject;

            foreach (Modification modification in ModificationList)
            {
                // Copy gives this model its own per-instance fields; Modification.Copy says which
                // references stay shared with the template.
                ApplyModification(modelObject, characterModel, modification.Copy(), modifications);
            }
        }
        /// <summary>
        /// Instantiates one accessory copy on the model, hooks it into rendering and, when it has
        /// dynamic bone data, into physics, then records it. The parent bone is found by name
        /// anywhere under the model. The base-model branch splices the accessory's bones into the
        /// model's own skinned renderers. The other branch moves the prefab's armature under that
        /// bone and leaves its renderers in place.
        /// </summary>
        private static void ApplyModification(GameObject modelObject, CharacterModel characterModel, Modification modification, AppliedModifications modifications)
        {
            Transform parentTransform = modelObject.transform.FindChildInTree(modification.parentname);
            GameObject inst;
            if (modification.affectsbasemodel == true)
            {
                // worldPositionStays is false, so the prefab keeps its local pose relative to the
                // parent bone.
                inst = UnityEngine.GameObject.Instantiate(modification.prefab, parentTransform, false);
                inst.name = inst.name.RemoveCloneNaming();
                modification.instance = inst;
                modification.inst_armature = inst;
                // renderers[0]'s bone list is the one extended, and the result is written to every
                // base renderer, so they all end up with identical bone arrays.
                var renderers = GetBaseSkinRenderers(modelObject);
                List<Transform> BoneList = renderers[0].bones.ToList();
                // The insertion point lies just past the parent bone's subtree in the existing
                // list; see FindBoneIndex2.
                int boneIndex = FindBoneIndex2(parentTransform, BoneList);
                // Collects the new bones in depth-first order, skipping names that end in _end.
                Transform[] NewBoneArray = BoneArrayBuilder(modification.instance.transform);
                BoneList.InsertRange(boneIndex, NewBoneArray);
                // Index and count are kept so clearModification can cut out exactly this range
                // later.
                modification.boneIndex = boneIndex;
                modification.boneCount = NewBoneArray.Length;
                foreach (SkinnedMeshRenderer skinnedMeshRenderer in renderers)
                {
                    skinnedMeshRenderer.bones = BoneList.ToArray();
                    
                }
                // Only copies from this branch are pushed, so the stack holds just the copies that
                // changed bone arrays.
                modifications.BaseModelModifications.Push(modification);
            }
            else
            {
                // The prefab goes under the model root first; its armature is then reparented onto
                // the bone, so the bones follow the skeleton while the renderers stay under the
                // instance.
                inst = UnityEngine.GameObject.Instantiate(modification.prefab, modelObject.transform, false);
                inst.name = inst.name.RemoveCloneNaming();
                modification.instance = inst;
                //find the first child gameobject with armature in its name, if there is one
                Transform actualRoot = GetArmature(inst);
                // GetArmature returns null when no name in the prefab contains armature, and this
                // call then throws, which SkinDefApply logs.
                actualRoot.SetParent(parentTransform, false);
                modification.inst_armature = actualRoot.gameObject;
            }
            modification.instance = inst;
            // Physics is set up only for copies whose template was given dynamicBoneData;
            // otherwise inst_DB_colliders keeps the list it was cloned with.
            if (modification.dynamicBoneData != null)
            {
                // The DynamicBone component sits on the instance root, but its simulated chain
                // starts at m_Root, which is found below by name.
                DynamicBone db = modification.instance.AddComponent<DynamicBone>();
                modification.inst_dynamicBone = db;

                List<DynamicBoneCollider> db_colliders = new List<DynamicBoneCollider>();
                foreach (DynamicBoneColliderData dbcd in modification.dynamicBoneData.m_Colliders)
                {
                    // Collider parents are looked up in the model, not the accessory, so colliders
                    // sit on the character's own bones. All three templates pass an empty collider
                    // list, so this loop does not run for them.
                    Transform parent = modelObject.transform.FindChildInTree(dbcd.m_parent_name);
                    DynamicBoneCollider dbc = parent.gameObject.AddComponent<DynamicBoneCollider>();
                    dbc.m_Direction = dbcd.m_Direction;
                    dbc.m_Center = dbcd.m_Center;
                    dbc.m_Bound = dbcd.m_Bound;
                    dbc.m_Radius = dbcd.m_Radius;
                    dbc.m_Height = dbcd.m_Height;
                    db_colliders.Add(dbc);
                }
                modification.inst_DB_colliders = db_colliders;

                // In the base-model branch inst_armature is the instance itself, so the root name
                // is searched within the prefab.
                var actualRoot = modification.inst_armature.transform.FindChildInTree(modification.dynamicBoneData.m_Root);
                db.m_Root = actualRoot;

                db.m_Damping = modification.dynamicBoneData.m_Damping;
                db.m_DampingDistrib = modification.dynamicBoneData.m_DampingDistrib;
                db.m_Elasticity = modification.dynamicBoneData.m_Elasticity;
                db.m_ElasticityDistrib = modification.dynamicBoneData.m_ElasticityDistrib;
                db.m_Stiffness = modification.dynamicBoneData.m_Stiffness;
                db.m_StiffnessDistrib = modification.dynamicBoneData.m_StiffnessDistrib;
                db.m_Inert = modification.dynamicBoneData.m_Inert;
                db.m_InertDistrib = modification.dynamicBoneData.m_InertDistrib;
                db.m_Radius = modification.dynamicBoneData.m_Radius;
                db.m_RadiusDistrib = modification.dynamicBoneData.m_RadiusDistrib;
                db.m_EndLength = modification.dynamicBoneData.m_EndLength;
                db.m_EndOffset = modification.dynamicBoneData.m_EndOffset;
                db.m_Gravity = modification.dynamicBoneData.m_Gravity;
                db.m_Force = modification.dynamicBoneData.m_Force;
                db.m_Colliders = db_colliders;
                // Exclusions are resolved by name under the root. A name that is not found is
                // logged and skipped rather than stopping the setup.
                db.m_Exclusions = new List<Transform>();
                foreach (string str in modification.dynamicBoneData.m_Exclusions)
                {
                    Transform tr = actualRoot.FindChildInTree(str);
                    if (tr != null)
                        db.m_Exclusions.Add(tr);
                    else
                        Debug.Log("Tried to exclude a transform that could not be found");
                }
                db.m_FreezeAxis = modification.dynamicBoneData.m_FreezeAxis;
            }
            // Includes inactive renderers; both branches reach this point.
            SkinnedMeshRenderer[] newRenderers = inst.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            // Grows the array by one slot per new renderer. With no new renderers the size is
            // unchanged and the loop below is skipped.
            Array.Resize(ref characterModel.baseRendererInfos, characterModel.baseRendererInfos.Length + newRenderers.Length);
            if (newRenderers.Length > 0)
            {
                // num counts down so the slot and the source index both move forward. Example:
                // with 10 infos and 2 new renderers the array grows to 12; num=2 fills slot 10
                // from newRenderers[0], and num=1 fills slot 11 from newRenderers[1]. foreach
                // visits the renderers in the same order, so sharedMaterial comes from the same
                // renderer.
                int num = newRenderers.Length;
                foreach (SkinnedMeshRenderer skinnedMeshRenderer in newRenderers)
                {
                    characterModel.baseRendererInfos[characterModel.baseRendererInfos.Length - num] = new CharacterModel.RendererInfo()
                    {
                        renderer = newRenderers[newRenderers.Length - num],
                        ignoreOverlays = false,
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        defaultMaterial = skinnedMeshRenderer.sharedMaterial
                    };
                    num--;
                }
            }

            // Every copy ends up here, base-model or not, and this is the list
            // ClearSkinModifications drains.
            modifications.AllModifications.Add(modification);
        }
        
        /// <summary>
        /// Reverses ApplyModification for one copy: destroys its colliders, cuts its bone range out
        /// of the base renderers, destroys the DynamicBone, armature and instance, and drops it
        /// from AllModifications. Base-model copies have to be cleared in reverse insertion order,
        /// and ClearSkinModifications gets that order from the stack.
        /// </summary>
        private static void clearModification(Modification modification, GameObject modelObject, AppliedModifications modifications)
        {
            if (modification.inst_DB_colliders != null)
                foreach (DynamicBoneCollider dbc in modification.inst_DB_colliders)
                {
                    UnityEngine.Object.Destroy(dbc);
                }
            if (modification.affectsbasemodel == true)
            {
                //Just remove the added bones from the list (the armature is a child of the prefab root and will be destroyed along with it)
                var renderers = GetBaseSkinRenderers(modelObject);
                List<Transform> BoneList = renderers[0].bones.ToList();
                // The range is taken from the index recorded at insertion. Any later insertion
                // that landed before that index and is still present would shift where these bones
                // actually sit.
                BoneList.RemoveRange(modification.boneIndex, modification.boneCount);
                foreach (SkinnedMeshRenderer skinnedMeshRenderer in renderers)
                {
                    skinnedMeshRenderer.bones = BoneList.ToArray();
                }
            }
            // Unity defers Destroy to the end of the frame. In the base-model branch the armature
            // and the instance are the same object.
            Destroy(modification.inst_dynamicBone);
            Destroy(modification.inst_armature);
            Destroy(modification.instance);
            // Remove returns false when the copy is not listed. That case is logged, and the clear
            // has already done its work.
            if (!modifications.AllModifications.Remove(modification))
            {
                InstanceLogger.LogError("Skin Modification was not removed");
            }
        }

        /// <summary>
        /// Walks the hierarchy to pick an insertion index. A bone whose parent's name contains
        /// Armature yields the end of the list, a last sibling defers to its parent, and otherwise
        /// the result is the list position of the next sibling.
        /// </summary>
        private static int FindBoneIndex(Transform targetBone, List<Transform> BoneList)
        {
            if (targetBone.parent.name.Contains("Armature"))
            {
                return BoneList.Count;
            }
            Transform parent = targetBone.parent;
            int sibIDX = targetBone.GetSiblingIndex();
            int siblingCount = parent.childCount;
            if (sibIDX == siblingCount - 1)
            {
                return FindBoneIndex(targetBone.parent, BoneList);
            }
            else
            {
                Transform nextBone = targetBone.parent.GetChild(sibIDX + 1);
                int index = BoneList.FindIndex(x => x == nextBone);
                if (index == -1)
                {
                    FindBoneIndex(nextBone, BoneList);
                }
                return index;
            }
        }
        /// <summary>
        /// Returns the index just past targetBone's subtree by tagging each bone as inside (true)
        /// or outside (false) that subtree as the list is walked. Example: list ROOT, base, pelvis,
        /// thigh, shin, spine; base is under ROOT, pelvis and spine are under base, thigh is under
        /// pelvis and shin is under thigh; the target is pelvis. base and pelvis are tagged false,
        /// thigh and shin true, and spine is tagged false at index 5, past pelvis at 2, so the
        /// result is 5.
        /// </summary>
        private static int FindBoneIndex2(Transform targetBone, List<Transform> BoneList)
        {
            //ROOT is always first in list
            //Bone lists are in order of parents except for some end bones
            //find the first bone that is a child of targetBone after the first iteration where the iteration is less than the iteration where targetBone is found
            Dictionary<Transform, bool> seenBones = new Dictionary<Transform, bool>();
            // Large sentinel, so i > targetBoneIndex stays false until targetBone has actually
            // been seen.
            int targetBoneIndex = 99999;
            for (int i = 0; i < BoneList.Count; i++)
            {
                Transform bone = BoneList[i];
                // ROOT is tagged outside without further checks, so its children are weighed like
                // any other bone.
                if (bone.name == "ROOT")
                {
                    seenBones.Add(bone, false);
                    continue;
                }
                if (bone == targetBone)
                {
                    targetBoneIndex = i;
                }
                Transform parent = bone.parent;
                // A direct child of targetBone starts the inside tagging, and its descendants
                // inherit it through the parent check below.
                if (parent == targetBone)
                {
                    seenBones.Add(bone, true);
                    continue;
                }
                // A bone whose parent is untagged is skipped and never tagged itself, so its own
                // children are skipped too.
                bool parentSeen = seenBones.ContainsKey(parent);
                if(parentSeen)
                {
                    if (seenBones[parent])
                    {
                        seenBones.Add(bone, true);
                        continue;
                    }
                    else
                    {
                        seenBones.Add(bone, false);
                        if (i > targetBoneIndex)
                        {
                            //This bone is a child of the parent seen previously but not a child of targetBone and is not an end bone
                            return i;
                        }
                        else
                        {
                            //keep going in the hopes that the parent is found at a later point in the list
                            continue;
                        }
                    }
                }
            }
            // When no bone qualifies, targetBone's subtree ends the list, so the new bones go at the end.
            return BoneList.Count;
        }

        /// <summary>
        /// Returns only skinned renderers whose direct parent is the model root, inactive ones
        /// included. Renderers nested deeper, such as those inside an accessory instance, are left
        /// out.
        /// </summary>
        private static SkinnedMeshRenderer[] GetBaseSkinRenderers(GameObject modelObject)
        {
            SkinnedMeshRenderer[] renderers = modelObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            List<SkinnedMeshRenderer> rendList = new List<SkinnedMeshRenderer>();
            foreach (SkinnedMeshRenderer renderer in renderers)
            {
                if (renderer.transform.parent == modelObject.transform)
                {
                    rendList.Add(renderer);
                }
            }

            return rendList.ToArray();
        }

        /// <summary>
        /// Pre-order depth-first list of NewBoneRoot and its descendants. Names ending in _end are
        /// omitted, but their children are still visited. Example: root with children A and B,
        /// where A has child A_end, gives root, A, B.
        /// </summary>
        private static Transform[] BoneArrayBuilder(Transform NewBoneRoot)
        {
            List<Transform> bones = new List<Transform>();
            BoneArrayBuilderHelper(NewBoneRoot, bones);
            return bones.ToArray();
        }

        private static void BoneArrayBuilderHelper(Transform parent, List<Transform> list)
        {
            if(!parent.name.EndsWith("_end"))
                list.Add(parent);
            for (int i = 0; i < parent.childCount; i++)
            {
                BoneArrayBuilderHelper(parent.GetChild(i), list);
            }
        }

        /// <summary>
        /// Depth-first search, starting with obj itself, for the first object whose name contains
        /// armature in any case. Returns null when none does.
        /// </summary>
        private static Transform GetArmature(GameObject obj)
        {
            return GetArmatureHelper(obj);
        }

        private static Transform GetArmatureHelper(GameObject obj)
        {
            if (obj.name.ToLower().Contains("armature"))
            {
                return obj.transform;
            }
            else
            {
                for (int i = 0; i < obj.transform.childCount; i++)
                {
                    Transform foundchild = GetArmatureHelper(obj.transform.GetChild(i).gameObject);
                    // Unity's bool conversion on Transform is false for null, so the search moves
                    // on to the next child.
                    if (foundchild)
                        return foundchild;
                }
                return null;
            }
        }

        /// <summary>
        /// InstanceLogger returns null until Start has set Instance.
        /// </summary>
        internal static RisqueRailgunner12GPlugin Instance { get; private set; }
        internal static ManualLogSource InstanceLogger => Instance?.Logger;
        /// <summary>
        /// Holds every bundle material whose shader was replaced.
        /// </summary>
        private static readonly List<UnityEngine.Material> materialsWithRoRShader = new List<UnityEngine.Material>();
        /// <summary>
        /// Loaded once in Start and then read by ReplaceShaders, AfterStart and both skin builders,
        /// so it has to be loaded before any of them run.
        /// </summary>
        private static AssetBundle assetBundle;



        /// <summary>
        /// Order matters here. The hooks go in first, then the bundle, because ReplaceShaders and
        /// AfterStart read assetBundle at once and BodyCatalogInit reads it once the catalog is
        /// available.
        /// </summary>
        void Start()
        {
            Instance = this;

            BeforeStart();
            // Reads the bundle embedded in this assembly under that manifest resource name; the
            // stream is closed once the bundle is loaded.
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("RisqueRailgunner12G.alriviarisquerailgunner12g"))
            {
                assetBundle = AssetBundle.LoadFromStream(stream);
            }
            // BodyCatalogInit needs the Railgunner prefab, so it is deferred until the body
            // catalog reports it is available.
            BodyCatalog.availability.CallWhenAvailable(BodyCatalogInit);
            // Hooks Language.LoadStrings so the two skin name tokens get text every time strings
            // are loaded.
            HookEndpointManager.Add(typeof(Language).GetMethod(nameof(Language.LoadStrings)), (Action<Action<Language>, Language>)LanguageLoadStrings);
            ReplaceShaders();
            AfterStart();
        }
        /// <summary>
        /// Each new Hook wraps SkinDef.Apply again, so with skinCount at 2 the detour is chained
        /// twice.
        /// </summary>
        void BeforeStart()
        {
            Instance = this;
            for (int i = 0; i < skinCount; i++)
            {
                new Hook(typeof(SkinDef).GetMethod(nameof(SkinDef.Apply)), (Action<Action<SkinDef, GameObject>, SkinDef, GameObject>)SkinDefApply).Apply();
            }
        }
        /// <summary>
        /// Builds the three templates, all through the base-model branch, so their bones are
        /// spliced into the Railgunner's renderers. The first template is placed under pelvis and
        /// the two antenna templates under chest. The prefabs are loaded from the bundle inside the
        /// Modification constructor.
        /// </summary>
        void AfterStart()
        {
            ModButtPhy = new Modification("buttRoot.prefab", "pelvis", "RailgunnerBody", true, assetBundle);
            ModAntennaShortPhy = new Modification("antennaShortRoot.prefab", "chest", "RailgunnerBody", true, assetBundle);
            ModAntennaLongPhy = new Modification("antennaLongRoot.prefab", "chest", "RailgunnerBody", true, assetBundle);

            // Positional arguments in constructor order: root name, damping 0.139, elasticity
            // 0.05, stiffness 0.887, inertia 0.799, radius 0 and end length 0, with null
            // distribution curves, zero end offset, gravity of 0.01 down on y, zero force, no
            // colliders, the root name as the only exclusion, and no frozen axis.
            ModButtPhy.dynamicBoneData = new DynamicBoneData("buttRoot", 0.139f, null, 0.05f, null, 0.887f, null, 0.799f, null, 0f, null, 0f, new Vector3(0, 0, 0), new Vector3(0, -0.01f, 0), new Vector3(0, 0, 0), new List<DynamicBoneColliderData> { }, new List<string> { "buttRoot" }, DynamicBone.FreezeAxis.None);
            // Both antenna templates use the same values: damping 0.143, elasticity 0.25,
            // stiffness 0.878, inertia 0.811 and no gravity.
            ModAntennaShortPhy.dynamicBoneData = new DynamicBoneData("antennaShortRoot", 0.143f, null, 0.25f, null, 0.878f, null, 0.811f, null, 0f, null, 0f, new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new List<DynamicBoneColliderData> { }, new List<string> { "antennaShortRoot" }, DynamicBone.FreezeAxis.None);
            ModAntennaLongPhy.dynamicBoneData = new DynamicBoneData("antennaLongRoot", 0.143f, null, 0.25f, null, 0.878f, null, 0.811f, null, 0f, null, 0f, new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new List<DynamicBoneColliderData> { }, new List<string> { "antennaLongRoot" }, DynamicBone.FreezeAxis.None);

            // Add all modifications to the list
            ModificationList.Add(ModButtPhy);
            ModificationList.Add(ModAntennaShortPhy);
            ModificationList.Add(ModAntennaLongPhy);
        }

        /// <summary>
        /// Applies the game's HGStandard shader to all seven bundle materials used by the two
        /// skins.
        /// </summary>
        private static void ReplaceShaders()
        {
            LoadMaterialsWithReplacedShader("RoR2/Base/Shaders/HGStandard.shader",
                                                "Assets/Assets/railgunner/matRisqueRailgunnerPack.mat",
"Assets/Assets/railgunner/matRisqueRailgunner.mat",
"Assets/Assets/railgunner/matRisqueRailgunnerArmor.mat",
"Assets/Assets/railgunner/matRisqueRailgunnerRailgun.mat",
"Assets/Assets/railgunner/matRisqueRailgunnerPackAlt.mat",
"Assets/Assets/railgunner/matRisqueRailgunnerAlt.mat",
"Assets/Assets/railgunner/matRisqueRailgunnerArmorAlt.mat");
        }
        /// <summary>
        /// Loads the shader synchronously through Addressables, then assigns it to each named
        /// material from the bundle. A path missing from the bundle yields a null material, and the
        /// assignment then throws.
        /// </summary>
        private static void LoadMaterialsWithReplacedShader(string shaderPath, params string[] materialPaths)
        {
            Shader newShader = Addressables.LoadAssetAsync<Shader>(shaderPath).WaitForCompletion();
            foreach (string materialPath in materialPaths)
            {
                Material material = assetBundle.LoadAsset<Material>(materialPath);
                material.shader = newShader;
                materialsWithRoRShader.Add(material);
            }
        }
        /// <summary>
        /// The original runs first, so these two entries are set after it and take precedence for
        /// the same tokens.
        /// </summary>
        private static void LanguageLoadStrings(Action<Language> orig, Language self)
        {
            orig(self);
            self.SetStringByToken("ALRIVIA_SKIN_RISQUERAILGUNNERSKINDEFINITION_NAME", "Woodland Sharpshooter");
            self.SetStringByToken("ALRIVIA_SKIN_RISQUERAILGUNNERALTSKINDEFINITION_NAME", "Mauve Sharpshooter");
        }

        /// <summary>
        /// Never calls orig, so while this hook is installed SkinDef.Awake does nothing.
        /// </summary>
        private static void Nothing(Action<SkinDef> orig, SkinDef self)
        {
        }

        /// <summary>
        /// ScriptableObject.CreateInstance runs Awake before any field is filled in. Hooking it to
        /// Nothing keeps the original Awake out of both skin builds, and removing the hook
        /// afterwards restores it.
        /// </summary>
        private static void BodyCatalogInit()
        {
            MethodInfo skinDefAwake = typeof(SkinDef).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance);
            HookEndpointManager.Add(skinDefAwake, (Action<Action<SkinDef>, SkinDef>)Nothing);

            AddRailgunnerBodyRisqueRailgunnerSkinDefinitionSkin();
// The order of these two calls decides the order in which the skins are appended to the skin list.
AddRailgunnerBodyRisqueRailgunnerAltSkinDefinitionSkin();

            HookEndpointManager.Remove(skinDefAwake, (Action<Action<SkinDef>, SkinDef>)Nothing);
        }
        /// <summary>
        /// Stores the built skin so SkinDefApply can recognize it by reference.
        /// </summary>
        private static void RailgunnerBodyRisqueRailgunnerSkinDefinitionSkinAdded(SkinDef skinDef, GameObject bodyPrefab)
        {
            SkinDef1 = skinDef;
        }
        /// <summary>
        /// Builds the first skin on top of the controller's first skin and appends it. Each field
        /// group runs through TryCatchThrow, so a failure reaches the outer catch labelled with
        /// that group's name, and the skin is then not appended.
        /// </summary>
        private static void AddRailgunnerBodyRisqueRailgunnerSkinDefinitionSkin()
        {
            string RailgunnerBodyName = "RailgunnerBody";
            string RisqueRailgunnerSkinDefinition = "RisqueRailgunnerSkinDefinition";

            try
            {
                GameObject railgunnerBody = BodyCatalog.FindBodyPrefab(RailgunnerBodyName);
                ModelLocator modelLocator = railgunnerBody.GetComponent<ModelLocator>();
                GameObject railgunnerModel = modelLocator.modelTransform.gameObject;
                ModelSkinController skinController = railgunnerModel.GetComponent<ModelSkinController>();
                Renderer[] rend;

                // Every renderer under the model, inactive ones included, in hierarchy order. The
                // fixed indices below pick renderers by that order, so any change to the model's
                // hierarchy changes which renderer each index means.
                rend = railgunnerModel.GetComponentsInChildren<Renderer>(true);
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

                TryCatchThrow("Icon", () =>
                {
                    skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\RisqueRailgunner12G\\Icons\\RisqueRailgunnerSkinDefinitionIcon.png");
                });

                skin.name = RisqueRailgunnerSkinDefinition;
                skin.nameToken = "ALRIVIA_SKIN_RISQUERAILGUNNERSKINDEFINITION_NAME";
                skin.rootObject = railgunnerModel;

                TryCatchThrow("Base Skins", () =>
                {
                    skin.baseSkins = new SkinDef[]
                    {
                        skinController.skins[0]
                    };
                });

                TryCatchThrow("Unlockable Name", () =>
                {
                    skin.unlockableDef = null;
                });

                TryCatchThrow("Game Object Activations", () =>
                {
                    skin.gameObjectActivations = new SkinDef.GameObjectActivation[]
                    {
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = rend[1].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = rend[1].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = rend[5].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = rend[6].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = rend[7].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = rend[9].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = rend[10].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = rend[11].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = rend[12].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = rend[16].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = rend[18].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = rend[19].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = rend[21].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = rend[14].gameObject,
                            shouldActivate = false
                        }
                    };


                });

                TryCatchThrow("Renderer Infos", () =>
                {
                    // Four renderers get this skin's bundle materials, with shadow casting off.
                    skin.rendererInfos = new CharacterModel.RendererInfo[]
                    {
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Assets/railgunner/matRisqueRailgunnerPack.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off,
                            ignoreOverlays = false,
                            renderer = rend[0]
                        },
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Assets/railgunner/matRisqueRailgunner.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off,
                            ignoreOverlays = false,
                            renderer = rend[2]
                        },
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Assets/railgunner/matRisqueRailgunnerArmor.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off,
                            ignoreOverlays = false,
                            renderer = rend[3]
                        },
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Assets/railgunner/matRisqueRailgunnerRailgun.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off,
                            ignoreOverlays = false,
                            renderer = rend[4]
                        }
                    };
                });

                TryCatchThrow("Mesh Replacements", () =>
                {
                    // Replaces the meshes of the same four renderers that the renderer infos
                    // cover: rend[0], rend[2], rend[3] and rend[4].
                    skin.meshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RisqueRailgunner12G\\Meshes\\Railgun2.mesh"),
                            renderer = rend[4]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RisqueRailgunner12G\\Meshes\\Railgunner Backpack Custom.mesh"),
                            renderer = rend[0]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RisqueRailgunner12G\\Meshes\\Railgunner Body Custom.mesh"),
                            renderer = rend[2]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RisqueRailgunner12G\\Meshes\\Railgunner Armor Custom.mesh"),
                            renderer = rend[3]
                        }
                    };
                });

                TryCatchThrow("Minion Skin Replacements", () =>
                {
                    // Empty arrays are assigned here rather than being left null.
                    skin.minionSkinReplacements = new SkinDef.MinionSkinReplacement[]
                    {
                    };
                });

                TryCatchThrow("Projectile Ghost Replacements", () =>
                {
                    skin.projectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[]
                    {
                    };
                });
                // Grows the array by one slot, so the new skin's index is the old length.
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;

                // Points the catalog's entry for this body at the controller's enlarged array, so
                // both refer to the same skin list.
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(railgunnerBody)] = skinController.skins;
                // Reached only when every step above succeeded, which is the only way SkinDef1
                // gets set.
                RailgunnerBodyRisqueRailgunnerSkinDefinitionSkinAdded(skin, railgunnerBody);
            }
            catch (Exception e)
            {
                // e.Message is the field-group label from TryCatchThrow, and InnerException is the
                // underlying error. An exception raised outside TryCatchThrow carries its own
                // message here and may have no inner exception.
                InstanceLogger.LogWarning($"Failed to add \"{RisqueRailgunnerSkinDefinition}\" skin to \"{RailgunnerBodyName}\"");
                InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                InstanceLogger.LogError(e.InnerException);
            }
        }
        private static void RailgunnerBodyRisqueRailgunnerAltSkinDefinitionSkinAdded(SkinDef skinDef, GameObject bodyPrefab)
        {
            SkinDef2 = skinDef;
        }
        /// <summary>
        /// Same steps as the first skin, with the Alt icon, name token and pack, body and armor
        /// materials. The railgun material and all four meshes are the same as the first skin's.
        /// </summary>
        private static void AddRailgunnerBodyRisqueRailgunnerAltSkinDefinitionSkin()
        {
            string RailgunnerBodyName = "RailgunnerBody";
            string RisqueRailgunnerAltSkinDefinition = "RisqueRailgunnerAltSkinDefinition";

            try
            {
                GameObject railgunnerBody = BodyCatalog.FindBodyPrefab(RailgunnerBodyName);
                ModelLocator modelLocator = railgunnerBody.GetComponent<ModelLocator>();
                GameObject railgunnerModel = modelLocator.modelTransform.gameObject;
                ModelSkinController skinController = railgunnerModel.GetComponent<ModelSkinController>();
                Renderer[] rend;

                rend = railgunnerModel.GetComponentsInChildren<Renderer>(true);
                SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

                TryCatchThrow("Icon", () =>
                {
                    skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\RisqueRailgunner12G\\Icons\\RisqueRailgunnerAltSkinDefinitionIcon.png");
                });

                skin.name = RisqueRailgunnerAltSkinDefinition;
                skin.nameToken = "ALRIVIA_SKIN_RISQUERAILGUNNERALTSKINDEFINITION_NAME";
                skin.rootObject = railgunnerModel;

                TryCatchThrow("Base Skins", () =>
                {
                    skin.baseSkins = new SkinDef[]
                    {
                        skinController.skins[0]
                    };
                });

                TryCatchThrow("Unlockable Name", () =>
                {
                    skin.unlockableDef = null;
                });

                TryCatchThrow("Game Object Activations", () =>
                {
                    skin.gameObjectActivations = new SkinDef.GameObjectActivation[]
                    {
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = rend[1].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = rend[1].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = rend[5].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = rend[6].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = rend[7].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = rend[9].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = rend[10].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = rend[11].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = rend[12].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = rend[16].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = rend[18].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = rend[19].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = rend[21].gameObject,
                            shouldActivate = false
                        },
                        new SkinDef.GameObjectActivation
                        {
                            gameObject = rend[14].gameObject,
                            shouldActivate = false
                        }
                    };


                });

                TryCatchThrow("Renderer Infos", () =>
                {
                    skin.rendererInfos = new CharacterModel.RendererInfo[]
                    {
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Assets/railgunner/matRisqueRailgunnerPackAlt.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off,
                            ignoreOverlays = false,
                            renderer = rend[0]
                        },
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Assets/railgunner/matRisqueRailgunnerAlt.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off,
                            ignoreOverlays = false,
                            renderer = rend[2]
                        },
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Assets/railgunner/matRisqueRailgunnerArmorAlt.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off,
                            ignoreOverlays = false,
                            renderer = rend[3]
                        },
                        new CharacterModel.RendererInfo
                        {
                            defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Assets/railgunner/matRisqueRailgunnerRailgun.mat"),
                            defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off,
                            ignoreOverlays = false,
                            renderer = rend[4]
                        }
                    };
                });

                TryCatchThrow("Mesh Replacements", () =>
                {
                    skin.meshReplacements = new SkinDef.MeshReplacement[]
                    {
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RisqueRailgunner12G\\Meshes\\Railgun2.mesh"),
                            renderer = rend[4]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RisqueRailgunner12G\\Meshes\\Railgunner Backpack Custom.mesh"),
                            renderer = rend[0]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RisqueRailgunner12G\\Meshes\\Railgunner Body Custom.mesh"),
                            renderer = rend[2]
                        },
                        new SkinDef.MeshReplacement
                        {
                            mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\RisqueRailgunner12G\\Meshes\\Railgunner Armor Custom.mesh"),
                            renderer = rend[3]
                        }
                    };
                });

                TryCatchThrow("Minion Skin Replacements", () =>
                {
                    skin.minionSkinReplacements = new SkinDef.MinionSkinReplacement[]
                    {
                    };
                });

                TryCatchThrow("Projectile Ghost Replacements", () =>
                {
                    skin.projectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[]
                    {
                    };
                });
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                skinController.skins[skinController.skins.Length - 1] = skin;

                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(railgunnerBody)] = skinController.skins;
                RailgunnerBodyRisqueRailgunnerAltSkinDefinitionSkinAdded(skin, railgunnerBody);
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning($"Failed to add \"{RisqueRailgunnerAltSkinDefinition}\" skin to \"{RailgunnerBodyName}\"");
                InstanceLogger.LogWarning($"Field causing issue: {e.Message}");
                InstanceLogger.LogError(e.InnerException);
            }
        }
        /// <summary>
        /// Rethrows any failure from action wrapped in a new exception whose message is the label,
        /// keeping the original as InnerException. A null action does nothing.
        /// </summary>
        private static void TryCatchThrow(string message, Action action)
        {
            try
            {
                action?.Invoke();
            }
            catch (Exception e)
            {
                throw new Exception(message, e);
            }
        }

        //For cleaning up objects after changing in menu
        private class Modification
        {
            public string prefabpath;
            public string bodyname;
            /// <summary>
            /// Looked up by name anywhere under the model with FindChildInTree to find where the
            /// copy is attached.
            /// </summary>
            public string parentname;
            /// <summary>
            /// Loaded once in the constructor and shared by every copy.
            /// </summary>
            public GameObject prefab;
            public bool affectsbasemodel;
            public DynamicBoneData dynamicBoneData;
            /// <summary>
            /// Set only on base-model copies, at insertion time, and used to cut the same range
            /// back out.
            /// </summary>
            public int boneIndex;
            public int boneCount;

            /// <summary>
            /// Per-model fields, filled on the copy by ApplyModification and destroyed by
            /// clearModification.
            /// </summary>
            public GameObject instance;
            public GameObject inst_armature;
            public DynamicBone inst_dynamicBone;
            /// <summary>
            /// Created on the template. A copy shares this same list object until ApplyModification
            /// replaces it, which happens only when dynamicBoneData is set.
            /// </summary>
            public List<DynamicBoneCollider> inst_DB_colliders = new List<DynamicBoneCollider>();
            /// <summary>
            /// A missing prefab is logged rather than thrown, leaving prefab null.
            /// </summary>
            public Modification(string PrefabPath, string ParentName, string BodyName, bool AffectsBaseModel, AssetBundle assetBundle)
            {
                bodyname = BodyName;
                prefabpath = PrefabPath;
                parentname = ParentName;
                affectsbasemodel = AffectsBaseModel;
                prefab = assetBundle.LoadAsset<GameObject>(prefabpath);
                if (prefab == null)
                {
                    Debug.Log("Asset at " + PrefabPath + " was not loaded");
                }
            }
            /// <summary>
            /// Shallow clone: reference fields such as prefab and dynamicBoneData point at the
            /// template's objects, while value fields and anything assigned afterwards belong to
            /// the copy alone.
            /// </summary>
            public Modification Copy()
            {
                return (Modification)MemberwiseClone();
            }
        }
        /// <summary>
        /// Per-model record. The stack returns base-model copies in reverse insertion order, and
        /// the list holds every copy, those included.
        /// </summary>
        private class AppliedModifications
        {
            public Stack<Modification> BaseModelModifications = new Stack<Modification>();
            public List<Modification> AllModifications = new List<Modification>();
        }
        //To be added to the modification object
        private class DynamicBoneData
        {
            /// <summary>
            /// m_Root and m_Exclusions are transform names resolved under the accessory; the other
            /// fields are copied one to one onto the DynamicBone.
            /// </summary>
            public string m_Root;
            public float m_Damping;
            public AnimationCurve m_DampingDistrib;
            public float m_Elasticity;
            public AnimationCurve m_ElasticityDistrib;
            public float m_Stiffness;
            public AnimationCurve m_StiffnessDistrib;
            public float m_Inert;
            public AnimationCurve m_InertDistrib;
            public float m_Radius;
            public AnimationCurve m_RadiusDistrib;
            public float m_EndLength;
            public Vector3 m_EndOffset;
            public Vector3 m_Gravity;
            public Vector3 m_Force;
            public List<DynamicBoneColliderData> m_Colliders;
            public List<string> m_Exclusions;
            public DynamicBone.FreezeAxis m_FreezeAxis;

            /// <summary>
            /// The parameter order matches the positional calls in AfterStart. Reordering it would
            /// silently swap same-typed values such as the float settings.
            /// </summary>
            public DynamicBoneData(
                string root,
                float damping,
                AnimationCurve damping_dist,
                float elasticity,
                AnimationCurve elasticity_dist,
                float stiffness,
                AnimationCurve stiffness_dist,
                float inert,
                AnimationCurve inert_dist,
                float radius,
                AnimationCurve radius_dist,
                float end_length,
                Vector3 end_offset,
                Vector3 gravity,
                Vector3 force,
                List<DynamicBoneColliderData> colliders,
                List<string> exclusions,
                DynamicBone.FreezeAxis freeze_axis)
            {
                m_Root = root;
                m_Damping = damping;
                m_DampingDistrib = damping_dist;
                m_Elasticity = elasticity;
                m_ElasticityDistrib = elasticity_dist;
                m_Stiffness = stiffness;
                m_StiffnessDistrib = stiffness_dist;
                m_Inert = inert;
                m_InertDistrib = inert_dist;
                m_Radius = radius;
                m_RadiusDistrib = radius_dist;
                m_EndLength = end_length;
                m_EndOffset = end_offset;
                m_Gravity = gravity;
                m_Force = force;
                m_Colliders = colliders;
                m_Exclusions = exclusions;
                m_FreezeAxis = freeze_axis;
            }
        }

        private class DynamicBoneColliderData
        {
            /// <summary>
            /// Name of a transform in the model that receives the collider. The remaining fields
            /// are copied onto the DynamicBoneCollider as they are.
            /// </summary>
            public string m_parent_name;
            public DynamicBoneCollider.Direction m_Direction;
            public Vector3 m_Center;
            public DynamicBoneCollider.Bound m_Bound;
            public float m_Radius;
            public float m_Height;

            public DynamicBoneColliderData(string parent_name,
                                            DynamicBoneCollider.Direction direction,
                                            Vector3 center,
                                            DynamicBoneCollider.Bound bound,
                                            float radius,
                                            float height)
            {
                m_parent_name = parent_name;
                m_Direction = direction;
                m_Center = center;
                m_Bound = bound;
                m_Radius = radius;
                m_Height = height;
            }
        }
    }
}
