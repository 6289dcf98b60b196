/*
 * Tests a skin plug-in for the Railgunner body. Starting the plug-in registers two added skins in
 * the body catalog, and loading the language names them. Wearing either skin adds dynamic-bone
 * accessories to a spawned model and splices their bones into its renderers. The static
 * constructor runs once before any test, so all tests share one plug-in and its private record of
 * modified models. Tests spawn fresh models, apply skins by index, and inspect bones, accessories
 * and that record.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using RisqueRailgunner12G;
using RoR2;
using RuneFoxMods;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;
using Object = UnityEngine.Object;

namespace RisqueRailgunner12G.Tests
{
    /// <summary>
    /// The plug-in is started once for the whole run, as the game starts it once, and joined to
    /// the game as the example does it.
    /// </summary>
    public class PluginTests
    {
        /// <summary>
        /// Shared so that one test can reload it and check that the skin names are set again.
        /// </summary>
        private static readonly Language language = new Language();
        /// <summary>
        /// Expected to be inserted just before "stomach" in each base renderer's bone list.
        /// </summary>
        private static readonly string[] buttBones = { "buttRoot", "butt.l", "butt.r" };
        /// <summary>
        /// Expected to be appended after all the original bones.
        /// </summary>
        private static readonly string[] antennaBones = { "antennaShortRoot", "antennaShort.1", "antennaLongRoot", "antennaLong.1", "antennaLong.2" };

        /// <summary>
        /// Start runs before the catalog is made available, so the first test can check that
        /// registration follows availability.
        /// </summary>
        static PluginTests()
        {
            new GameObject("BepInEx_Manager").AddComponent<RisqueRailgunner12GPlugin>().gameObject.SendMessage("Start");
            BodyCatalog.availability.MakeAvailable();
            language.LoadStrings();
        }

        /// <summary>
        /// Each call makes a new body instance, so every test works on its own model and skin
        /// controller.
        /// </summary>
        private static Transform Spawn() => Object.Instantiate(BodyCatalog.FindBodyPrefab("RailgunnerBody")).GetComponent<ModelLocator>().modelTransform;

        private static void Wear(Transform model, int skinIndex) => model.GetComponent<ModelSkinController>().ApplySkin(skinIndex);

        /// <summary>
        /// The first five children of the model are taken as the base renderers.
        /// </summary>
        private static SkinnedMeshRenderer[] BaseRenderers(Transform model) => Enumerable.Range(0, 5).Select(i => model.GetChild(i).GetComponent<SkinnedMeshRenderer>()).ToArray();

        /// <summary>
        /// Passing true includes accessories on inactive objects.
        /// </summary>
        private static DynamicBone[] Accessories(Transform model) => model.gameObject.GetComponentsInChildren<DynamicBone>(true);

        [Fact]
        public void StartRegistersBothSkinsWhenTheCatalogBecomesAvailable()
        {
            GameObject prefab = BodyCatalog.FindBodyPrefab("RailgunnerBody");
            SkinDef[] skins = prefab.GetComponent<ModelLocator>().modelTransform.GetComponent<ModelSkinController>().skins;
            Shader gameShader = Addressables.LoadAssetAsync<Shader>("RoR2/Base/Shaders/HGStandard.shader").WaitForCompletion();

            // The default skin stays first and the two added skins follow in this order, which the
            // skin indices used below rely on.
            Assert.Equal(new[] { "skinRailgunnerDefault", "RisqueRailgunnerSkinDefinition", "RisqueRailgunnerAltSkinDefinition" }, skins.Select(skin => skin.name));
            Assert.Equal(skins, BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(prefab)]);
            foreach (SkinDef skin in skins.Skip(1))
            {
                // For example, "RisqueRailgunnerAltSkinDefinition" must give
                // "ALRIVIA_SKIN_RISQUERAILGUNNERALTSKINDEFINITION_NAME".
                Assert.Equal("ALRIVIA_SKIN_" + skin.name.ToUpperInvariant() + "_NAME", skin.nameToken);
                Assert.Equal(skin.name + "Icon", skin.icon.name);
                Assert.Equal(new[] { skins[0] }, skin.baseSkins);
                Assert.Equal(14, skin.gameObjectActivations.Length);
                Assert.Equal(4, skin.rendererInfos.Length);
                Assert.All(skin.rendererInfos, info => Assert.Same(gameShader, info.defaultMaterial.shader));
                // Unity's object truth test skips replacements whose mesh is null.
                Assert.Equal(4, skin.meshReplacements.Count(replacement => replacement.mesh));
                Assert.False(skin.awoken);
            }
            // A fresh SkinDef reports awoken, so the false above is not simply the default.
            Assert.True(ScriptableObject.CreateInstance<SkinDef>().awoken);
        }

        [Fact]
        public void SkinNamesAreSetAfterEveryLanguageLoad()
        {
            language.LoadStrings();

            Assert.Equal("Woodland Sharpshooter", language.GetLocalizedStringByToken("ALRIVIA_SKIN_RISQUERAILGUNNERSKINDEFINITION_NAME"));
            Assert.Equal("Mauve Sharpshooter", language.GetLocalizedStringByToken("ALRIVIA_SKIN_RISQUERAILGUNNERALTSKINDEFINITION_NAME"));
        }

        [Fact]
        public void WearingEitherSkinSplicesTheAccessoriesIntoTheModel()
        {
            Transform model = Spawn();
            string[] before = BaseRenderers(model)[0].bones.Select(bone => bone.name).ToArray();
            // If "stomach" were at index 3, the expected list would be three bones, the butt
            // bones, "stomach" onward, then the antenna bones.
            int afterPelvis = Array.IndexOf(before, "stomach");

            Wear(model, 2);

            string[] expected = before.Take(afterPelvis).Concat(buttBones).Concat(before.Skip(afterPelvis)).Concat(antennaBones).ToArray();
            Assert.All(BaseRenderers(model), renderer => Assert.Equal(expected, renderer.bones.Select(bone => bone.name)));
            // Each accessory is rendered as name, parent, damping, elasticity, stiffness, inertia
            // and gravity y. The butt chain hangs from the pelvis and both antennae hang from the
            // chest.
            Assert.Equal(new[] { "buttRoot pelvis 0.139 0.05 0.887 0.799 -0.01", "antennaShortRoot chest 0.143 0.25 0.878 0.811 0", "antennaLongRoot chest 0.143 0.25 0.878 0.811 0" },
                Accessories(model).Select(db => $"{db.name} {db.transform.parent.name} {db.m_Damping} {db.m_Elasticity} {db.m_Stiffness} {db.m_Inert} {db.m_Gravity.y}"));
            // Each chain is rooted at itself and lists itself as its only exclusion.
            Assert.All(Accessories(model), db => Assert.Equal(new[] { db.transform, db.transform }, new[] { db.m_Root }.Concat(db.m_Exclusions)));
            Assert.False(model.GetChild(1).gameObject.activeSelf);
        }

        [Fact]
        public void WearingAnotherSkinRemovesTheAccessoriesAndRestoresTheBones()
        {
            Transform model = Spawn();
            Transform[][] before = BaseRenderers(model).Select(renderer => renderer.bones).ToArray();
            Wear(model, 1);
            DynamicBone[] attached = Accessories(model);

            Wear(model, 0);

            // The same bone transforms come back, not just bones with matching names.
            Assert.Equal(before, BaseRenderers(model).Select(renderer => renderer.bones));
            // Destroyed objects test false under Unity's overloaded truth check.
            Assert.All(attached, db => Assert.False(db || db.gameObject));
            Assert.Empty(Accessories(model));

            Wear(model, 1);

            Assert.Equal(3, Accessories(model).Length);
            // Wearing the skin again creates new accessories instead of reviving the old ones.
            Assert.Empty(Accessories(model).Intersect(attached));
        }

        [Fact]
        public void EachModelKeepsOneSetOfItsOwnAndDestroyedModelsAreDropped()
        {
            Transform first = Spawn();
            Transform second = Spawn();
            Wear(first, 1);
            Transform[] bones = BaseRenderers(first)[0].bones;
            DynamicBone[] firstAccessories = Accessories(first);

            // Re-wearing the same skin or switching between the added skins must not stack a
            // second set.
            Wear(first, 1);
            Wear(first, 2);
            Wear(second, 2);

            Assert.Equal(bones, BaseRenderers(first)[0].bones);
            Assert.Equal(firstAccessories, Accessories(first));
            Assert.Equal(3, Accessories(second).Length);
            Assert.Empty(Accessories(second).Intersect(firstAccessories));

            Transform[] secondBones = BaseRenderers(second)[0].bones;
            Wear(first, 0);

            Assert.Empty(Accessories(first));
            Assert.Equal(secondBones, BaseRenderers(second)[0].bones);
            Assert.All(Accessories(second), db => Assert.True(db));

            // Reflection reads the private static record, which is keyed by model GameObject.
            var record = (IDictionary)typeof(RisqueRailgunner12GPlugin).GetField("ModifiedObjects", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            GameObject secondModel = second.gameObject;
            Assert.True(record.Contains(secondModel));
            // Destroying the body removes the model, and the next skin application prunes its
            // entry.
            Object.Destroy(second.parent.gameObject);
            Wear(first, 1);

            Assert.False(record.Contains(secondModel));
        }

        [Fact]
        public void AttachingToAModelWithoutItsPelvisIsLoggedNotThrown()
        {
            Transform model = Spawn();
            // Without a pelvis, attaching the butt chain fails with MissingReferenceException.
            Object.Destroy(model.FindChildInTree("pelvis").gameObject);
            TextWriter console = Console.Out;
            var log = new StringWriter();
            // The finally block restores the console even if Wear throws.
            Console.SetOut(log);
            try
            {
                Wear(model, 1);
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Contains("An error occured while adding accessories to a skin", log.ToString());
            Assert.Contains(nameof(MissingReferenceException), log.ToString());
            // The skin's object activations still apply despite the failed attachment.
            Assert.False(model.GetChild(1).gameObject.activeSelf);
        }
    }
}
