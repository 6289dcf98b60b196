// Does the host's part, in the game's order: BepInEx adds the plug-in and Unity starts it, the
// game makes the body catalog available, loads the language, spawns Railgunner bodies and has
// them wear skins; after each, what the model then holds is printed.
using System;
using System.Linq;
using RisqueRailgunner12G;
using RoR2;
using RuneFoxMods;
using UnityEngine;
using Object = UnityEngine.Object;

var manager = new GameObject("BepInEx_Manager");
manager.AddComponent<RisqueRailgunner12GPlugin>();
manager.SendMessage("Start");
BodyCatalog.availability.MakeAvailable();
var language = new Language();
language.LoadStrings();

GameObject prefab = BodyCatalog.FindBodyPrefab("RailgunnerBody");
SkinDef[] skins = BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(prefab)];
Console.WriteLine("RailgunnerBody skins: " + string.Join(", ", skins.Select(skin => $"{skin.name} \"{language.GetLocalizedStringByToken(skin.nameToken)}\"")));

Transform first = Spawn();
Wear("body 1", first, 1);
Wear("body 1", first, 1);
Wear("body 1", first, 2);
Transform second = Spawn();
Wear("body 2", second, 2);
Wear("body 1", first, 0);
Wear("body 1", first, 1);
Object.Destroy(first.parent.gameObject);
Console.WriteLine("body 1 destroyed");
Wear("body 2", second, 0);
Wear("body 2", second, 1);

Transform Spawn()
{
    return Object.Instantiate(prefab).GetComponent<ModelLocator>().modelTransform;
}

void Wear(string body, Transform model, int skinIndex)
{
    model.GetComponent<ModelSkinController>().ApplySkin(skinIndex);
    Transform[] bones = model.GetChild(0).GetComponent<SkinnedMeshRenderer>().bones;
    string accessories = string.Join(", ", model.gameObject.GetComponentsInChildren<DynamicBone>(true).Select(bone => $"{bone.name} under {bone.transform.parent.name}"));
    Console.WriteLine($"{body} wears {language.GetLocalizedStringByToken(skins[skinIndex].nameToken)}: {bones.Length} bones, last {bones.Last().name}; accessories: {(accessories.Length > 0 ? accessories : "none")}");
}
