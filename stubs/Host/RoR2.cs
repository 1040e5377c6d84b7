// Stand-in for the game's own RoR2 assembly, which can't run outside the game: the survivor catalog
// the game fills, the event it fires once loading is done, and the survivor data the plug-in reads.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RoR2
{
    public static class RoR2Application
    {
        public static Action onLoad;
    }

    public static class SurvivorCatalog
    {
        public static readonly List<SurvivorDef> allSurvivorDefs = new List<SurvivorDef>();
    }

    public class SurvivorDef : ScriptableObject
    {
        public string cachedName;
        public GameObject bodyPrefab;
        public UnlockableDef unlockableDef;
        public bool hidden;
    }

    public class CharacterBody : MonoBehaviour
    {
        public string baseNameToken;
    }

    public class UnlockableDef : ScriptableObject
    {
    }
}
