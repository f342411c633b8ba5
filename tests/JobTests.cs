/*
 * Plays each feature end to end through the host. Commands such as show, click, slide, choose,
 * move, scroll and wait go to the Session, and the tests then check its printed output, the active
 * scene objects and the G services. A click either names a button or gives world coordinates,
 * which At builds from a component's rect centre. Buy clicks a tree node and then the open button,
 * so the tree must already be open. Each test starts with a fresh engine and prefs file, and
 * Restart keeps the prefs so that saved settings and achievements can be read back.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using LORMEVIA.Core;
using LORMEVIA.Gameplay.Events;
using LORMEVIA.Gameplay.Evolution;
using LORMEVIA.Gameplay.OrbEaters;
using LORMEVIA.Gameplay.Resources;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>One test a job, played through the host's scenes and commands.</summary>
    public class JobTests : HostTest
    {
        [Fact]
        public void Start_BootsAndShowsTheMainMenu()
        {
            // The session starts on the main menu, and the G services are already booted before
            // the first command.
            string screen = Run("show");

            Assert.Contains("EntryMainMenuScene", screen);
            Assert.Contains("Button_Start", screen);
            Assert.NotNull(G.ResourceService);
        }

        [Fact]
        public void MainMenu_StartsGameplay_OpensSettings_AndQuits()
        {
            // Settings replaces the main menu screen. Find only sees active objects, so it returns
            // null for the menu.
            Run("click Button_Settings");
            Assert.NotNull(Find("Screen_Settings"));
            Assert.Null(Find("Screen_MainMenu"));

            Run("click Button_Back", "click Button_Start");
            Assert.NotNull(Find("Screen_Game"));

            // Restart returns to the main menu, where Exit ends the session.
            Restart();
            Run("click Button_Exit");
            Assert.True(Session.Ended);
        }

        [Fact]
        public void VolumeSliders_SetTheMixerAndPercent_AndAreKeptAfterARestart()
        {
            // Slider values are linear gains. 0.5 lands near -6.02 dB, consistent with
            // 20·log10(0.5) ≈ -6.02, and 0 lands on the mixer floor of -80 dB. The percent label
            // shows 50%.
            Run("click Button_Settings", "slide Slider_Sfx 0.5", "slide Slider_Music 0");

            Assert.True(Scenes.Mixer.GetFloat("SfxVolume", out float sfx));
            Assert.Equal(-6.02f, sfx, 2);
            Assert.True(Scenes.Mixer.GetFloat("MusicVolume", out float music));
            Assert.Equal(-80f, music);
            Assert.Equal("50%", Text("Text_SfxValue"));

            Run("click Button_Back");
            // A restart keeps the prefs, so the slider and its percent label come back with the
            // values set before.
            Restart();
            Run("click Button_Settings");
            Assert.Equal(0.5f, Find("Slider_Sfx").GetComponent<Slider>().value);
            Assert.Equal("0%", Text("Text_MusicValue"));
        }

        [Fact]
        public void LanguageButtons_ChangeTheLocale_AndDisableTheChosenOne()
        {
            // Choosing Russian switches the locale to ru and disables only that language's button.
            // Choosing English then switches back.
            Run("click Button_Settings", "click Button_Russian");

            Assert.Equal("ru", G.LocalizationService.CurrentLocale.Identifier.Code);
            Assert.False(Find("Button_Russian").GetComponent<Button>().interactable);
            Assert.True(Find("Button_English").GetComponent<Button>().interactable);

            Run("click Button_English");
            Assert.Equal("en", G.LocalizationService.CurrentLocale.Identifier.Code);
        }

        [Fact]
        public void ResolutionDropdown_ResizesTheScreen_AndRefitsTheBackground()
        {
            // At start the background has scale 1.2. Resolution entry 0 gives 1280x720, where the
            // scale becomes exactly 1.
            Assert.Equal(1.2f, Find("Background").transform.localScale.x, 3);

            Run("click Button_Settings", "choose Dropdown_Resolution 0");

            Assert.Equal((1280, 720), (Screen.width, Screen.height));
            Assert.Equal(1f, Find("Background").transform.localScale.x);

            // Setting a taller 1280x1024 window directly and waiting briefly checks that the
            // background is refit, so that its scaled height covers all 1024 pixels.
            Screen.SetResolution(1280, 1024, FullScreenMode.Windowed);
            Run("wait 0.02");
            Transform background = Find("Background").transform;
            Assert.True(((RectTransform)background).rect.height * background.localScale.y >= 1024f);
        }

        [Fact]
        public void Parallax_MovesTheNearLayerFurtherThanTheFar_AwayFromTheCursor()
        {
            // Moving the cursor to the right edge (1920, 540) and waiting shifts both layers left.
            // The near layer's larger negative shift shows that it moves further than the far
            // layer.
            string before = Run("show");

            string after = Run("move 1920 540", "wait 2", "show");

            float far = ShownX(after, "Layer_Far") - ShownX(before, "Layer_Far");
            float near = ShownX(after, "Layer_Near") - ShownX(before, "Layer_Near");
            Assert.True(near < far && far < 0f, $"near moved {near}, far {far}");
        }

        /// <summary>
        /// Pulls the x coordinate from a line such as "Layer_Near: image &lt;word&gt; at (x," in
        /// show's output and parses it with invariant culture.
        /// </summary>
        private static float ShownX(string screen, string name)
            => float.Parse(Regex.Match(screen, name + @": image \w+ at \((-?\d+),").Groups[1].Value, CultureInfo.InvariantCulture);

        [Fact]
        public void ResourceTick_AddsTheBoughtNodesRates()
        {
            Run("click Button_Start", "click Button_Tree");
            // The extra 100 energy makes Chloroplast affordable, which the starting funds alone
            // are not (see the NotEnough test). The tree is closed before the energy is sampled.
            G.ResourceService.AddEnergy(100f);
            Buy("Chloroplast");
            Run("click Button_Tree");
            float energy = G.ResourceService.Energy;

            Run("wait 1");

            // One second at the bought node's rate adds 2 energy, compared to one decimal place,
            // and the rate label reads "+2/с".
            Assert.Equal(energy + 2f, G.ResourceService.Energy, 1);
            Assert.Equal("+2/с", Text("Text_EnergyRate"));
        }

        [Fact]
        public void TestResourceButton_AddsTenEnergyAClick()
        {
            // Energy starts at 100, so two clicks of 10 each give 120.
            Run("click Button_Start", "click Button_TestResource", "click Button_TestResource");

            Assert.Equal(120f, G.ResourceService.Energy);
        }

        [Fact]
        public void OrbClick_CreditsEnergy_AndTheOrbFliesToTheIconAndIsGone()
        {
            // Waiting 2.1 seconds spawns exactly one orb, as Single requires.
            Run("click Button_Start", "wait 2.1");
            EnergyOrb orb = Object.FindObjectsByType<EnergyOrb>(FindObjectsSortMode.None).Single();

            Run("click " + At(orb));
            // A click on the orb adds 5 to the starting 100. The orb then shrinks below half size
            // within 0.4 s as it flies off, and within three more seconds it is destroyed, so the
            // Unity null comparison is true.
            Assert.Equal(105f, G.ResourceService.Energy);
            Run("wait 0.4");
            Assert.True(orb.transform.localScale.x < 0.5f);

            Run("wait 3");
            Assert.True(orb == null);
        }

        [Fact]
        public void ClickArea_GrowsWithABoughtNode_AndCollectsAnOrbNearTheClick()
        {
            Run("click Button_Start", "click Button_Tree");
            // Membrane widens the click circle to 32 units. The final 45 energy is the starting
            // 100, less Membrane's cost, plus one orb's 5.
            Buy("Membrane");
            Run("click Button_Tree", "wait 2.1");
            Assert.Equal(32f, Find("ClickCircle").GetComponent<RectTransform>().sizeDelta.x);
            EnergyOrb orb = Object.FindObjectsByType<EnergyOrb>(FindObjectsSortMode.None).Single();
            Vector2 centre = ((RectTransform)orb.transform).WorldRect.center;

            // Clicking 50 units to the right of the orb still collects it, and the click circle
            // moves to the click point.
            Run(FormattableString.Invariant($"click {centre.x + 50} {centre.y}"));

            Assert.Equal(45f, G.ResourceService.Energy);
            Assert.Equal(new Vector3(centre.x + 50, centre.y, 0f), Find("ClickCircle").transform.position);
        }

        [Fact]
        public void OrbEaters_SpawnEatOrbsForDoubleEnergy_AndTakeABoughtNodesSprite()
        {
            Run("click Button_Start", "wait 2.1");
            OrbEater eater = Object.FindObjectsByType<OrbEater>(FindObjectsSortMode.None).Single();
            EnergyOrb orb = Object.FindObjectsByType<EnergyOrb>(FindObjectsSortMode.None).Single();

            // Placing the eater on the orb and waiting briefly lets it eat the orb, which credits
            // 10 energy, twice an orb click's 5.
            eater.transform.position = orb.transform.position;
            Run("wait 0.02");
            Assert.Equal(110f, G.ResourceService.Energy);

            // Limiting the spawner to one eater and destroying the current one forces a fresh
            // spawn within 2.1 s.
            Find("SpawnArea").GetComponent<OrbEaterSpawner>().SetMaxOrbEaters(1);
            Object.Destroy(eater.gameObject);
            Run("wait 2.1");
            eater = Object.FindObjectsByType<OrbEater>(FindObjectsSortMode.None).Single();

            // Energy, adaptation and 50 genetics from a one-second tick fund Cilia and then
            // Flagellum. The eater that already exists must then show the Flagellum node's sprite.
            G.ResourceService.AddEnergy(500f);
            G.ResourceService.AddAdaptation(10f);
            G.ResourceService.Tick(1f, 1f, 0f, 50f);
            Run("click Button_Tree");
            Buy("Cilia");
            Buy("Flagellum");
            Assert.Equal("OrganismFlagellum", eater.GetComponent<Image>().sprite.name);
        }

        [Fact]
        public void TreeToggle_ShowsThePanel_MovesTheButtons_HidesTheSpawnLayer()
        {
            Run("click Button_Start");

            // Opening the tree plays the OpenTree sound and swaps the game screen for the tree
            // screen. It also reparents the pause button into the tree screen and sets the only
            // CanvasGroup, searched even when inactive, to alpha 0.
            string output = Run("click Button_Tree");

            Assert.Contains("[sound] OpenTree", output);
            Assert.NotNull(Find("Screen_Tree"));
            Assert.Null(Find("Screen_Game"));
            Assert.Equal("Screen_Tree", Find("Button_Pause").transform.parent.name);
            Assert.Equal(0f, Object.FindObjectsByType<CanvasGroup>(FindObjectsInactive.Include, FindObjectsSortMode.None).Single().alpha);

            // Closing the tree puts Text_Energy back under TopPanel and TopPanel back under the
            // game screen.
            Run("click Button_Tree");
            Assert.NotNull(Find("Screen_Game"));
            Assert.Equal("TopPanel", Find("Text_Energy").transform.parent.name);
            Assert.Equal("Screen_Game", Find("TopPanel").transform.parent.name);
        }

        [Fact]
        public void NodeSelectAndBuy_ShowsTheDetails_Purchases_AndAnimates()
        {
            Run("click Button_Start", "click Button_Tree");
            // The connection mesh's triangle count before buying is the baseline. Buying Cilia
            // must raise it.
            int segments = Find("Connections").GetComponent<EvolutionConnections>().MeshTriangles;

            string output = Buy("Cilia");

            Assert.Equal("Cilia", Text("Text_NodeTitle"));
            Assert.Equal("Orb seeking", Text("Text_Effect1"));
            Assert.Equal("50", Text("Text_EnergyCost"));
            Assert.True(G.EvolutionTreeService.IsPurchased(Node("Cilia")));
            Assert.Contains("[sound] AnimateNode", output);
            Assert.True(Find("Connections").GetComponent<EvolutionConnections>().MeshTriangles > segments);
            EvolutionNodeButtonView view = Object.FindObjectsByType<EvolutionNodeButtonView>(FindObjectsSortMode.None)
                .Single(v => v.Node == Node("Cilia"));
            // Right after the purchase the icon sits at scale 0. Rebinding the view as Purchased
            // and waiting 1.1 s brings it to full scale and turns its Animator off.
            Transform icon = view.transform.Find("Image_Icon");
            Assert.Equal(0f, icon.localScale.x);
            view.Bind(view.Node, EvolutionNodeState.Purchased, false, null);

            Run("wait 1.1");
            Assert.Equal(1f, icon.localScale.x);
            Assert.False(icon.GetComponent<Animator>().enabled);

            // A level-up animation also ends at full scale within 1.1 s.
            view.PlayLevelUpAnimation();
            Run("wait 1.1");
            Assert.Equal(1f, icon.localScale.x);
        }

        [Fact]
        public void NodeBuy_WithoutEnough_BuysNothing_AndFlashesTheShortResources()
        {
            Run("click Button_Start", "click Button_Tree");

            // With only the starting funds the purchase fails and energy stays at 100. The energy
            // cost label gets the NotEnough trigger while the adaptation cost label gets Enough.
            string output = Buy("Chloroplast");

            Assert.False(G.EvolutionTreeService.IsPurchased(Node("Chloroplast")));
            Assert.Equal(100f, G.ResourceService.Energy);
            Assert.Contains("[sound] NotEnough", output);
            Assert.Equal("NotEnough", Find("Text_EnergyCost").GetComponent<Animator>().LastTrigger);
            Assert.Equal("Enough", Find("Text_AdaptationCost").GetComponent<Animator>().LastTrigger);
        }

        [Fact]
        public void TreeReset_ForgetsThePurchases()
        {
            Run("click Button_Start", "click Button_Tree");
            Buy("Cilia");

            // Resetting the tree forgets Cilia, but Protocell remains purchased.
            Run("click Button_ResetTree");

            Assert.False(G.EvolutionTreeService.IsPurchased(Node("Cilia")));
            Assert.True(G.EvolutionTreeService.IsPurchased(Node("Protocell")));
        }

        [Fact]
        public void TreeScale_FollowsTheButtonsAndTheWheel()
        {
            // Two ScaleDown clicks reach 90%, and one wheel step over Content reaches 95%, which
            // implies 5% steps. Content's local scale follows the label.
            Run("click Button_Start", "click Button_Tree", "click Button_ScaleDown", "click Button_ScaleDown");
            Assert.Equal("90%", Text("Text_Scale"));

            Run("move " + At(Find("Content").transform), "scroll 1");

            Assert.Equal("95%", Text("Text_Scale"));
            Assert.Equal(0.95f, Find("Content").transform.localScale.x, 3);
        }

        [Fact]
        public void EventWithAChosenStrategy_FreezesTimeWhileChoosing_AndAwardsPointsAndImpulse()
        {
            // The first event arrives after the 20 second wait. During Selection the time scale is
            // 0.
            Run("click Button_Start", "wait 20.1");
            Assert.Equal(0f, Time.timeScale);
            Assert.NotNull(Find("Panel_Selection"));
            Assert.Equal(GameEventPhase.Selection, G.GameEventService.Phase);

            // Choosing Caution restores the time scale, awards its adaptation points and adds 5
            // impulse to the Defensive branch. After 1.01 s the active timer reads "29с".
            Run("click Button_Caution");

            Assert.Equal(1f, Time.timeScale);
            EventStrategy caution = G.GameEventService.SelectedStrategy;
            Assert.Equal(caution.AdaptationPoints, G.ResourceService.Adaptation);
            Assert.Equal(5, G.EvolutionTreeService.GetImpulse(EvolutionBranch.Defensive));
            Run("wait 1.01");
            Assert.Equal("29с", Text("Text_ActiveEventTime"));
        }

        [Fact]
        public void EventWithoutAChoice_AwardsTheNoChoicePoints_AndShowsBothConsequences()
        {
            Run("click Button_Start", "wait 20.1");
            GameEventSO ev = G.GameEventService.CurrentEvent;
            // The selection panel shows a Text_Permanent2 only for strategies that set a second
            // permanent consequence.
            Assert.Equal(ev.Strategies[0].PermanentConsequence2.GetLocalizedString(), Text("Text_Permanent2"));
            Assert.Equal(ev.Strategies.Count(s => s.PermanentConsequence2 != null),
                EngineLoop.AllGameObjects().Count(go => go.activeInHierarchy && go.name == "Text_Permanent2"));

            // With no click, 15.1 more seconds lets selection lapse into Active, which awards the
            // event's no-choice points and leaves no strategy selected.
            Run("wait 15.1");

            Assert.Equal(GameEventPhase.Active, G.GameEventService.Phase);
            Assert.Equal(ev.NoChoiceAdaptationPoints, G.ResourceService.Adaptation);
            Assert.Null(G.GameEventService.SelectedStrategy);
        }

        [Fact]
        public void OrbDuringAnEvent_CreditsTheEventsEnergyPerOrb()
        {
            Run("click Button_Start");
            // With no eaters allowed, no eater can take the orb before it is clicked.
            Find("SpawnArea").GetComponent<OrbEaterSpawner>().SetMaxOrbEaters(0);
            Run("wait 20.1", "click Button_Endurance");
            GameEventSO ev = G.GameEventService.CurrentEvent;
            EnergyOrb orb = Object.FindObjectsByType<EnergyOrb>(FindObjectsSortMode.None).First();
            float energy = G.ResourceService.Energy;

            Run("click " + At(orb));

            // An orb's base 5 energy is scaled by both the event's orb multiplier and strategy 0's
            // orb multiplier.
            Assert.Equal(energy + 5f * ev.EnergyPerOrbMultiplier * ev.Strategies[0].EnergyOrbStrategyMultiplier, G.ResourceService.Energy, 3);
        }

        [Fact]
        public void Achievement_Unlocks_ShowsAPopup_AndIsKeptInPlayerPrefs()
        {
            Run("click Button_Start", "click Button_Tree");

            // Buying Cilia unlocks FirstCilia. The unlock plays its sound, shows the popup title
            // and is saved under achievement.firstCilia.
            string output = Buy("Cilia");

            Assert.Contains("[sound] Achievement", output);
            Assert.Equal("Первые реснички", Text("Text_AchievementTitle"));
            Assert.Equal(1, PlayerPrefs.GetInt("achievement.firstCilia"));
            // The popup is gone after 5.5 s, and after a restart the achievement is still reported
            // as unlocked.
            Run("wait 5.5");
            Assert.Null(Find("Panel_Achievement"));

            Restart();
            Assert.True(G.AchievementService.IsUnlocked(G.AchievementService.AllAchievements.Single(a => a.Id == "firstCilia")));
        }

        [Fact]
        public void PauseMenu_FreezesTime_Returns_OpensSettings_GoesToTheMainMenuFresh_AndQuits()
        {
            // Energy reaches 110 before the pause. A click at the Test Resource button's position
            // while paused adds nothing, and a second of waiting leaves the event countdown
            // unchanged.
            Run("click Button_Start", "click Button_TestResource", "click Button_Pause");
            Assert.Equal(0f, Time.timeScale);
            float untilEvent = G.GameEventService.TimeUntilNextEvent;
            Run("click " + At(Find("Button_TestResource").transform), "wait 1");
            Assert.Equal(110f, G.ResourceService.Energy);
            Assert.Equal(untilEvent, G.GameEventService.TimeUntilNextEvent);

            Run("click Button_PauseSettings");
            Assert.NotNull(Find("Slider_Sfx"));
            Run("click Button_SettingsBack", "click Button_Return");
            Assert.Equal(1f, Time.timeScale);

            // Declining the main-menu prompt stays on the pause screen. Confirming loads the main
            // menu with energy back at the starting 100.
            Run("click Button_Pause", "click Button_MainMenu", "click Button_MainMenuNo");
            Assert.NotNull(Find("Screen_Pause"));
            Run("click Button_MainMenu", "click Button_MainMenuYes", "wait 0.1");
            Assert.NotNull(Find("Screen_MainMenu"));
            Assert.Equal(100f, G.ResourceService.Energy);

            // A new game can be quit from pause through the exit confirmation.
            Run("click Button_Start", "click Button_Pause", "click Button_ExitGame", "click Button_ExitYes");
            Assert.True(Session.Ended);
        }

        [Fact]
        public void Music_PlaysTheClipsInTurn_FadingOutBeforeEachEnds()
        {
            AudioSource music = Find("Music").GetComponent<AudioSource>();
            AudioClip first = music.clip;

            // At 0.1 s before the first clip ends, no next track has started yet, but the volume
            // has already faded below 0.1.
            string output = Run(FormattableString.Invariant($"wait {first.length - 0.1f}"));
            Assert.DoesNotContain("[sound] Track_", output);
            Assert.True(music.volume < 0.1f, $"volume {music.volume} just before the end");

            // Waiting 0.2 s more crosses the end, and a different Track_ clip starts.
            output = Run("wait 0.2");
            Assert.Contains("[sound] Track_", output);
            Assert.NotEqual(first, music.clip);
        }

        [Fact]
        public void InfoScreen_OpensAndCloses()
        {
            // Info opens its own screen, and CloseInfo deactivates it again.
            Run("click Button_Start", "click Button_Info");
            Assert.NotNull(Find("Screen_Info"));

            Run("click Button_CloseInfo");
            Assert.Null(Find("Screen_Info"));
        }
    }
}
