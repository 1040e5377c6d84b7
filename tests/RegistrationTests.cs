using RoR2;
using Survariants;
using UnityEngine;
using Xunit;

namespace ChefVariantsCompat.Tests
{
    // Drives the plug-in through the stand-in host as the start does. xunit makes a new instance
    // for each test, so the constructor resets the shared static state.
    public class RegistrationTests
    {
        public RegistrationTests()
        {
            // Set to null, not left with old handlers: onLoad is then called with no null check
            // below, so it throws NullReferenceException unless the plug-in has subscribed.
            RoR2Application.onLoad = null;
            SurvivorCatalog.allSurvivorDefs.Clear();
            SurvivorVariantCatalog.Variants.Clear();
        }

        private static SurvivorDef Survivor(string cachedName, string bodyName, string baseNameToken = null)
        {
            SurvivorDef survivor = new SurvivorDef { cachedName = cachedName, bodyPrefab = new GameObject(bodyName) };
            // With no token the body gets no CharacterBody at all, so GetComponent on it gives
            // null.
            if (baseNameToken != null)
            {
                survivor.bodyPrefab.AddComponent<CharacterBody>().baseNameToken = baseNameToken;
            }
            SurvivorCatalog.allSurvivorDefs.Add(survivor);
            return survivor;
        }

        private static ChefVariantsCompatPlugin AddPlugin()
        {
            return new GameObject("ChefVariantsCompat").AddComponent<ChefVariantsCompatPlugin>();
        }

        [Fact]
        public void OnLoadRegistersClassicChefAsVariantOfOfficialChefAndHidesIt()
        {
            AddPlugin();
            SurvivorDef commando = Survivor("Commando", "CommandoBody");
            SurvivorDef official = Survivor("Chef", "ChefBody");
            SurvivorDef classic = Survivor("GnomeChef", "GnomeChefBody", "GNOMECHEF_NAME");
            classic.unlockableDef = new UnlockableDef();

            // This works only because the plug-in subscribed when Awake ran inside AddPlugin.
            RoR2Application.onLoad();

            SurvivorVariantDef variant = Assert.Single(SurvivorVariantCatalog.Variants);
            Assert.Equal("Classic Chef", variant.DisplayName);
            Assert.Same(official, variant.TargetSurvivor);
            Assert.Same(classic, variant.VariantSurvivor);
            Assert.False(string.IsNullOrEmpty(variant.Description));
            Assert.Same(classic.unlockableDef, variant.RequiredUnlock);
            Assert.True(classic.hidden);
            Assert.False(official.hidden);
            Assert.False(commando.hidden);
        }

        [Fact]
        public void OfficialChefMatchesByBodyNameAloneAndClassicByBaseNameTokenAlone()
        {
            AddPlugin();
            // The cached names differ from those in the first test, so the match can come only
            // from the body name ChefBody and the token GNOMECHEF_NAME.
            SurvivorDef official = Survivor("SeekerChef", "ChefBody");
            SurvivorDef classic = Survivor("OldChef", "OldChefBody", "GNOMECHEF_NAME");

            RoR2Application.onLoad();

            SurvivorVariantDef variant = Assert.Single(SurvivorVariantCatalog.Variants);
            Assert.Same(official, variant.TargetSurvivor);
            Assert.Same(classic, variant.VariantSurvivor);
            // The classic survivor has no unlockableDef here, so the variant requires no unlock.
            Assert.Null(variant.RequiredUnlock);
        }

        [Theory]
        [InlineData("Chef", "ChefBody")]
        [InlineData("GnomeChef", "GnomeChefBody")]
        public void EitherChefMissingRegistersAndHidesNothing(string cachedName, string bodyName)
        {
            AddPlugin();
            SurvivorDef commando = Survivor("Commando", "CommandoBody");
            // Each case leaves one chef out: the first has only ChefBody, the second only
            // GnomeChefBody with no token.
            SurvivorDef chef = Survivor(cachedName, bodyName);

            RoR2Application.onLoad();

            Assert.Empty(SurvivorVariantCatalog.Variants);
            Assert.False(commando.hidden);
            Assert.False(chef.hidden);
        }

        [Fact]
        public void RegistersOnceWhenOnLoadFiresTwiceAndNothingAfterDestroy()
        {
            AddPlugin();
            Survivor("Chef", "ChefBody");
            Survivor("GnomeChef", "GnomeChefBody");

            RoR2Application.onLoad();
            RoR2Application.onLoad();
            Assert.Single(SurvivorVariantCatalog.Variants);

            SurvivorVariantCatalog.Variants.Clear();
            // Destroy sends OnDestroy to a new plug-in. The first plug-in is still subscribed and
            // has already run, so both must add nothing on the next onLoad.
            UnityEngine.Object.Destroy(AddPlugin());
            RoR2Application.onLoad();
            Assert.Empty(SurvivorVariantCatalog.Variants);
        }
    }
}
