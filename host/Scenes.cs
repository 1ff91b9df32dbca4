/*
 * Registers a builder for each scene name with SceneManager; each builder makes the scene's
 * objects in code and sets their component fields. Register has to run before any scene loads, and
 * it returns the name of the first scene. From there the scenes chain: Bootstrap's Bootstrapper
 * loads the loader, the loader's StartupManager loads the front end, and the front end's frame
 * loads the pages listed in Pages. The declarations at the end are the partial hooks that the
 * other files of this class fill with page content, audio and tutorials.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	/// <summary>
	/// The scenes the game loads, built as their scene files would hold them: just the objects and
	/// components the jobs need, with the field values set in the editor.
	/// </summary>
	internal static partial class Scenes
	{
		internal const string First = "Bootstrap";
		internal const string Loader = "FrontEnd/scn_FrontendLoader";
		internal const string FrontEnd = "FrontEnd/scn_FrontEnd";
		/// <summary>
		/// The order sets each page's index. Index 2 is scn_Battle, which the frame's primary
		/// screen index and the battle tutorial's page condition both point at, and each shelf
		/// button's click passes its position in this list.
		/// </summary>
		internal static readonly string[] Pages = { "scn_Forge", "scn_Cards", "scn_Battle", "scn_Social", "scn_News" };

		/// <summary>Registers the builders and the named assets; returns the first scene's name.</summary>
		internal static string Register()
		{
			GameAssets.Register();
			SceneManager.RegisterBuilder(First, BuildFirst);
			SceneManager.RegisterBuilder(Loader, BuildLoader);
			SceneManager.RegisterBuilder(FrontEnd, BuildFrontEnd);
			foreach (var page in Pages)
			{
				// Each lambda holds its own copy of the name, so each registered builder builds
				// the page it was registered for.
				string name = page;
				// The scene is registered under "FrontEnd/" plus the name, but BuildPage gets the
				// bare name, which its switch and BuildPageTutorial compare against (for example
				// "scn_Battle").
				SceneManager.RegisterBuilder("FrontEnd/" + name, () => BuildPage(name));
			}
			// BuildGameplay runs first because BuildGameplayTutorial searches the loaded objects
			// for the root "HUD" object and builds the tutorial UI onto it.
			SceneManager.RegisterBuilder("Gameplay", () => { BuildGameplay(); BuildGameplayAudio(); BuildGameplayTutorial(); });
			SceneManager.RegisterBuilder(MiningScene, () => { BuildMining(); BuildMiningAudio(); });
			return First;
		}

		static GameObject Object(string name, Transform parent = null, params Type[] components)
		{
			var go = new GameObject(name, components);
			// With worldPositionStays false the child keeps its local position, rotation and
			// scale, so its RectTransform values are not changed to hold its old world position.
			if (parent != null) go.transform.SetParent(parent, false);
			return go;
		}

		static GameObject UI(string name, Transform parent = null, params Type[] components)
		{
			// RectTransform comes before the other components, which makes the object a UI object;
			// Touch.Point treats any target whose transform is a RectTransform as UI and uses its
			// position directly as the screen point.
			return Object(name, parent, new[] { typeof(RectTransform) }.Concat(components).ToArray());
		}

		static void BuildFirst()
		{
			Object("Bootstrapper", null, typeof(Bootstrapper)).GetComponent<Bootstrapper>().m_LoadScene = Loader;
		}

		/// <summary>The loader: the persistent managers, the loading screen and the startup chain.</summary>
		static void BuildLoader()
		{
			Object("App", null, typeof(MagicBrickWars), typeof(SmartConsole));
			var gameSparks = Object("GameSparks", null, typeof(GameSparksUnity), typeof(GameSparksManager));
			Object("FileDownloader", null, typeof(FileDownloader));
			Object("ConnectionManager", null, typeof(ConnectionManager));
			Object("Attribution", null, typeof(GameSparksManager).Assembly.GetType("Ixrero.Attribution.AttributionSystem"));

			var canvas = UI("LoadingScreen", null, typeof(Canvas), typeof(LoadingScreen));
			var loading = canvas.GetComponent<LoadingScreen>();
			loading.m_Canvas = canvas.GetComponent<Canvas>();
			loading.m_LoadingPercentText = UI("LoadingPercent", canvas.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
			loading.m_LoadingBarRectTransform = UI("LoadingBar", canvas.transform).GetComponent<RectTransform>();
			loading.m_TransitionAnimationObject = UI("Transition", canvas.transform, typeof(CanvasGroup));

			var startup = Object("StartupManager", null, typeof(StartupManager)).GetComponent<StartupManager>();
			startup.m_LoadingScreen = loading;
			startup.m_InitialScene = FrontEnd;
			BuildLoaderAudio();
		}

		/// <summary>The front end's frame: the swiping pages, the top panel and the shelf; the pages come from their own scenes.</summary>
		static void BuildFrontEnd()
		{
			var root = UI("MainFrame", null, typeof(Canvas), typeof(CanvasGroup), typeof(MainFrameController));
			PageParts.Stretch(root);
			// Centres the frame in screen pixels; the division is on integers, so a 1080 by 1920
			// screen gives (540, 960, 0).
			root.transform.position = new Vector3(Screen.width / 2, Screen.height / 2, 0);
			var frame = root.GetComponent<MainFrameController>();
			frame.m_RootCanvasGroup = root.GetComponent<CanvasGroup>();
			frame.m_MenuPageScenes = Pages;
			// Index 2 in Pages is scn_Battle, so the frame opens on the battle page.
			frame.m_PrimaryScreenIndex = 2;

			var swipie = UI("Swipie", root.transform, typeof(SwipieController), typeof(Swipie)).GetComponent<Swipie>();
			var content = UI("Content", swipie.transform);
			PageParts.Stretch(swipie.gameObject);
			PageParts.Stretch(content);
			swipie.m_ContentRoot = content;
			frame.m_Swipie = swipie;
			frame.m_ContentRoot = content;

			frame.m_TopPanel = UI("TopPanel", root.transform, typeof(CanvasGroup));
			BuildTopPanel(frame.m_TopPanel);
			var shelf = UI("Shelf", root.transform, typeof(CanvasGroup), typeof(ShelfController)).GetComponent<ShelfController>();
			shelf.m_Buttons = new System.Collections.Generic.List<ShelfButton>();
			foreach (var page in Pages)
			{
				// Substring(4) drops the "scn_" prefix, so "scn_Forge" gives a "ForgeButton"
				// labelled "Forge"; every page name needs that four-character prefix.
				var button = UI(page.Substring(4) + "Button", shelf.transform, typeof(ShelfButton), typeof(BasicButton), typeof(UnityEngine.UI.Button));
				// m_Buttons.Count is read before this button is added, so the argument is this
				// button's index: 0 for Forge up to 4 for News.
				button.GetComponent<UnityEngine.UI.Button>().onClick.AddPersistentListener(shelf, "UI_OnButtonClicked", shelf.m_Buttons.Count);
				var label = UI("Label", button.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
				label.text = page.Substring(4);
				button.GetComponent<ShelfButton>().m_LabelComponent = label;
				// The pages whose button carries a badge, each with the setter that counts for it.
				var badgeSetter = page == "scn_Forge" ? typeof(ForgeItemNotificationSetter) : page == "scn_Cards" ? typeof(CardUpgradeNotificationSetter)
					: page == "scn_News" ? typeof(UnreadNewsNotificationSetter) : null;
				// Only Forge, Cards and News get a badge text and a setter; the Battle and Social
				// buttons have neither.
				if (badgeSetter != null)
				{
					button.GetComponent<BasicButton>().m_SubElements.m_NotificationText = UI("Badge", button.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
					button.AddComponent(badgeSetter);
				}
				shelf.m_Buttons.Add(button.GetComponent<ShelfButton>());
			}
			shelf.m_ControllingSwipie = swipie;
			shelf.m_SelectedIndicatorSlider = UI("SelectedIndicator", shelf.transform).GetComponent<RectTransform>();
			frame.m_ShelfController = shelf;
			frame.m_BackgroundScene = Object("Background");
			frame.m_NotEnoughCoinsPopup = MatchScene.NotEnoughCoinsPopup(root.transform);

			var version = UI("VersionLabel", root.transform, typeof(TextMeshProUGUI), typeof(VersionStringComponent));
			version.GetComponent<VersionStringComponent>().m_Text = version.GetComponent<TextMeshProUGUI>();
			BuildFramePopups(root);
			BuildFrontEndAudio(root);
			// Built last, so the dialogue box and the highlight's blocker are the frame's last
			// children and are drawn above everything else on the canvas.
			BuildTutorialUI(root);
		}

		/// <summary>A front-end page: its content root, which the frame moves into its swiping list, and what the page holds.</summary>
		static void BuildPage(string name)
		{
			var root = UI(name, null, typeof(CanvasGroup), typeof(FrameContent));
			switch (name)
			{
				case "scn_Battle": BuildBattlePage(root); BuildChests(root); break;
				case "scn_Cards": BuildCardsPage(root); break;
				case "scn_Forge": BuildForgePage(root); break;
				case "scn_Social": BuildSocialPage(root); break;
				case "scn_News": BuildNewsPage(root); break;
			}
			BuildPageAudio(name, root);
			// Runs after the page content because the battle page's tutorial looks up the free
			// chest button and the chest reward popup under this root, and BuildChests makes them.
			BuildPageTutorial(name, root);
		}

		// What each page and scene holds, built in its own file.
		static partial void BuildBattlePage(GameObject root);
		static partial void BuildChests(GameObject root);
		static partial void BuildCardsPage(GameObject root);
		static partial void BuildForgePage(GameObject root);
		static partial void BuildSocialPage(GameObject root);
		static partial void BuildNewsPage(GameObject root);
		static partial void BuildTopPanel(GameObject topPanel);
		static partial void BuildFramePopups(GameObject root);
		static partial void BuildGameplay();
		// The audio (Scenes.Audio.cs) and the tutorials (Scenes.Tutorials.cs) each scene holds.
		static partial void BuildLoaderAudio();
		static partial void BuildFrontEndAudio(GameObject root);
		static partial void BuildPageAudio(string name, GameObject root);
		static partial void BuildMiningAudio();
		static partial void BuildGameplayAudio();
		static partial void BuildTutorialUI(GameObject canvas);
		static partial void BuildPageTutorial(string name, GameObject root);
		static partial void BuildGameplayTutorial();
	}
}
