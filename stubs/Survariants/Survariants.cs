// Stand-in for the Survariants mod: the variant definition the plug-in fills by reflection, and a
// catalog that records each variant added to it so that it can be read back.
using System.Collections.Generic;
using RoR2;
using UnityEngine;

namespace Survariants
{
    public class SurvivorVariantDef : ScriptableObject
    {
        public string DisplayName;
        public SurvivorDef VariantSurvivor;
        public SurvivorDef TargetSurvivor;
        public string Description;
        public UnlockableDef RequiredUnlock;
    }

    public static class SurvivorVariantCatalog
    {
        public static readonly List<SurvivorVariantDef> Variants = new List<SurvivorVariantDef>();

        public static void AddSurvivorVariant(SurvivorVariantDef variant)
        {
            Variants.Add(variant);
        }
    }
}
