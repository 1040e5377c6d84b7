// The start: plays BepInEx's and the game's part for the plug-in, and no more.
// Each argument is one survivor, written cachedName:bodyPrefabName[:baseNameToken[:unlockableName]].
using System;
using System.Reflection;
using ChefVariantsCompat;
using RoR2;
using Survariants;
using UnityEngine;

// BepInEx loads a hard dependency before the plug-in that needs it.
Assembly.Load("Survariants");
new GameObject("ChefVariantsCompat").AddComponent<ChefVariantsCompatPlugin>();

foreach (string argument in args)
{
    string[] parts = argument.Split(':');
    SurvivorDef survivor = new SurvivorDef { cachedName = parts[0], bodyPrefab = new GameObject(parts[1]) };
    if (parts.Length > 2)
    {
        survivor.bodyPrefab.AddComponent<CharacterBody>().baseNameToken = parts[2];
    }
    if (parts.Length > 3)
    {
        survivor.unlockableDef = new UnlockableDef { name = parts[3] };
    }
    SurvivorCatalog.allSurvivorDefs.Add(survivor);
}

RoR2Application.onLoad?.Invoke();

foreach (SurvivorDef survivor in SurvivorCatalog.allSurvivorDefs)
{
    Console.WriteLine("Survivor " + survivor.cachedName + (survivor.hidden ? ": hidden" : ": shown"));
}
foreach (SurvivorVariantDef variant in SurvivorVariantCatalog.Variants)
{
    Console.WriteLine("Variant " + variant.DisplayName + ": target " + variant.TargetSurvivor.cachedName +
        ", variant " + variant.VariantSurvivor.cachedName + ", unlock " + (variant.RequiredUnlock?.name ?? "none"));
}
