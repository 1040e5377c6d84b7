/*
 * Once the game finishes loading, this plugin registers ChefMod's survivor as a selectable variant
 * of the official Chef through the Survariants catalog. It then hides ChefMod's survivor from the
 * normal survivor list. It finds the Survariants types, the registration method and both survivors
 * by runtime lookups, and stops with a log message if any of them is missing. The variant object's
 * members are written by name, using a writable public property if there is one and a public field
 * otherwise.
 */
using System;
using System.Linq;
using System.Reflection;
using BepInEx;
using RoR2;
using UnityEngine;

namespace ChefVariantsCompat
{
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    [BepInDependency("pseudopulse.Survariants", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.Gnome.ChefMod", BepInDependency.DependencyFlags.HardDependency)]
    public sealed class ChefVariantsCompatPlugin : BaseUnityPlugin
    {
        private const string PluginGuid = "com.gartetia.chefvariantscompat";
        private const string PluginName = "Chef Variants Compatibility";
        private const string PluginVersion = "1.0.1";

        /// <summary>
        /// Set on the first onLoad call and never cleared, so registration runs at most once per
        /// plugin instance, even after a failure.
        /// </summary>
        private bool registrationAttempted;

        private void Awake()
        {
            // Registration waits for onLoad because the SurvivorCatalog lookups below need the
            // catalog to be filled.
            RoR2Application.onLoad += RegisterCompatibility;
            Logger.LogInfo("Loaded. Will register ChefMod's survivor as a variant of the official Chef after survivor catalogs load.");
        }

        private void OnDestroy()
        {
            // Unsubscribing keeps a destroyed plugin's handler from running on a later onLoad.
            RoR2Application.onLoad -= RegisterCompatibility;
        }

        private void RegisterCompatibility()
        {
            if (registrationAttempted)
            {
                return;
            }
            // Set before the try block, so a thrown exception is logged once and not retried.
            registrationAttempted = true;

            try
            {
                Type variantType = FindType("Survariants.SurvivorVariantDef");
                Type catalogType = FindType("Survariants.SurvivorVariantCatalog");

                if (variantType == null || catalogType == null)
                {
                    Logger.LogInfo("Survariants API not found; compatibility is inactive.");
                    return;
                }

                // Each lookup takes the first catalog entry that matches, so catalog order decides
                // between several matches.
                SurvivorDef officialChef = SurvivorCatalog.allSurvivorDefs.FirstOrDefault(IsOfficialChef);
                SurvivorDef classicChef = SurvivorCatalog.allSurvivorDefs.FirstOrDefault(IsClassicChef);

                if (officialChef == null)
                {
                    Logger.LogWarning("Could not identify the official Seekers of the Storm Chef. No survivor was hidden or changed.");
                    return;
                }

                if (classicChef == null)
                {
                    Logger.LogWarning("Could not identify ChefMod's survivor. No survivor was hidden or changed.");
                    return;
                }

                // Accepts the first public static AddSurvivorVariant with one parameter that can
                // take the variant object, so a parameter typed as a base class of variantType
                // also qualifies.
                MethodInfo addVariant = catalogType.GetMethods(BindingFlags.Public | BindingFlags.Static)
                    .FirstOrDefault(method =>
                        method.Name == "AddSurvivorVariant" &&
                        method.GetParameters().Length == 1 &&
                        method.GetParameters()[0].ParameterType.IsAssignableFrom(variantType));

                if (addVariant == null)
                {
                    Logger.LogError("Survariants is installed, but its AddSurvivorVariant API was not found.");
                    return;
                }

                RegisterVariant(addVariant, variantType, officialChef, classicChef);
            }
            catch (Exception exception)
            {
                Logger.LogError("Failed to register Classic Chef: " + exception);
            }
        }

        private static Type FindType(string fullName)
        {
            // Returns the type from the first loaded assembly that defines the name; null when none does,
            // including when Survariants has not loaded yet.
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(fullName, throwOnError: false);
                if (type != null)
                {
                    return type;
                }
            }

            return null;
        }

        private static bool IsOfficialChef(SurvivorDef survivor)
        {
            // A null cachedName becomes empty, so the Equals calls below never run on null.
            string displayName = survivor.cachedName ?? string.Empty;
            string bodyName = survivor.bodyPrefab != null ? survivor.bodyPrefab.name : string.Empty;

            // Either a display name of "Chef" or a body prefab named "ChefBody" is enough,
            // compared without regard to case.
            return displayName.Equals("Chef", StringComparison.OrdinalIgnoreCase) ||
                   bodyName.Equals("ChefBody", StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsClassicChef(SurvivorDef survivor)
        {
            string displayName = survivor.cachedName ?? string.Empty;
            string bodyName = survivor.bodyPrefab != null ? survivor.bodyPrefab.name : string.Empty;

            // Falls back to empty when there is no body prefab or no CharacterBody component on
            // it.
            string bodyBaseNameToken = survivor.bodyPrefab != null
                ? survivor.bodyPrefab.GetComponent<CharacterBody>()?.baseNameToken ?? string.Empty
                : string.Empty;

            // Any one of the three ChefMod markers identifies the survivor.
            return bodyName.Equals("GnomeChefBody", StringComparison.OrdinalIgnoreCase) ||
                   displayName.Equals("GnomeChef", StringComparison.OrdinalIgnoreCase) ||
                   bodyBaseNameToken.Equals("GNOMECHEF_NAME", StringComparison.OrdinalIgnoreCase);
        }

        private void RegisterVariant(MethodInfo addVariant, Type variantType, SurvivorDef targetSurvivor, SurvivorDef variantSurvivor)
        {
            try
            {
                // The Survariants type is created as a ScriptableObject, and its members are
                // filled in by name below.
                ScriptableObject variant = ScriptableObject.CreateInstance(variantType);
                variant.name = "GnomeChefClassicVariant";

                // These members are required: a missing one throws MissingMemberException, which
                // the catch below logs, so nothing is registered and no survivor is hidden.
                SetMember(variant, "DisplayName", "Classic Chef");
                SetMember(variant, "VariantSurvivor", variantSurvivor);
                SetMember(variant, "TargetSurvivor", targetSurvivor);
                SetMember(variant, "Description", "The classic Chef joins the Seekers of the Storm Chef as a selectable variant.");

                if (variantSurvivor.unlockableDef != null)
                {
                    // Optional, and only tried when ChefMod's survivor has an unlockable; if the
                    // member is missing, it is skipped silently.
                    TrySetMember(variant, "RequiredUnlock", variantSurvivor.unlockableDef);
                }

                addVariant.Invoke(null, new object[] { variant });
                // The survivor is hidden only after Invoke succeeds, so if registration throws,
                // ChefMod's survivor stays selectable as usual.
                variantSurvivor.hidden = true;

                Logger.LogInfo("Registered Classic Chef as a variant of the official Chef.");
            }
            catch (Exception exception)
            {
                Logger.LogError("Failed to register Classic Chef as an official Chef variant: " + exception);
            }
        }

        private static void SetMember(object target, string name, object value)
        {
            if (!TrySetMember(target, name, value))
            {
                // Turns a false result from TrySetMember into an exception for required members.
                throw new MissingMemberException(target.GetType().FullName, name);
            }
        }

        private static bool TrySetMember(object target, string name, object value)
        {
            Type type = target.GetType();

            // A read-only property of the same name falls through to the field lookup.
            PropertyInfo property = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
            if (property != null && property.CanWrite)
            {
                property.SetValue(target, value);
                return true;
            }

            FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public);
            if (field != null)
            {
                field.SetValue(target, value);
                return true;
            }

            // False means there is neither a writable public instance property nor a public
            // instance field with that name.
            return false;
        }
    }
}
