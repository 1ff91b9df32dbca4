using System.Collections.Generic;
using FixMath.NET;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// The tutorials the scenes hold: a Tutorial with its trigger and conditions, and its stages of steps (step
	/// assets pointing at the scene's objects). The front end's tutorial (on the battle page) shows the free
	/// chest and starts a training battle; the match's tutorial runs that battle. Each scene's canvas holds the
	/// dialogue box (found by its tag) and the highlight's input blocker.
	/// </summary>
	internal static partial class Scenes
	{
		const string FrontEndTutorial = "Free Chest Tutorial";
		const string MatchTutorial = "Battle Tutorial";

		/// <summary>The dialogue box (inactive until a dialogue step shows it) and the highlight's dimming blocker on a canvas.</summary>
		static partial void BuildTutorialUI(GameObject canvas)
		{
			var container = UI("TutorialDialogue", canvas.transform);
			container.tag = "TutorialDialogue";
			var box = UI("Dialogue", container.transform, typeof(TutorialDialogue), typeof(Animator));
			var dialogue = box.GetComponent<TutorialDialogue>();
			dialogue.DialogueBox = (RectTransform)box.transform;
			dialogue.CanvasRect = (RectTransform)canvas.transform;
			dialogue.Background = UI("Background", box.transform, typeof(Image));
			dialogue.TargetText = UI("Text", box.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
			dialogue.PopinAnim = box.GetComponent<Animator>();
			box.SetActive(false);

			var blocker = UI("TutorialHighlight", canvas.transform, typeof(InputBlocker)).GetComponent<InputBlocker>();
			blocker.BackingImage = UI("Dim", blocker.transform, typeof(Image)).transform;
			blocker.BackingImage.GetComponent<Image>().color = Color.black;
			blocker.BackingImage.gameObject.SetActive(false);
			blocker.DialogueRoot = container.transform;
		}

		/// <summary>
		/// The battle page's tutorial, while the match's tutorial is not done and the page is in view: a welcome, the free
		/// chest highlighted with a hand until tapped, its reward until Done, then a training battle.
		/// </summary>
		static partial void BuildPageTutorial(string name, GameObject root)
		{
			if (name != "scn_Battle") return;
			var tutorial = NewTutorial(FrontEndTutorial, root.transform, typeof(TutorialUpdateTrigger));
			tutorial.gameObject.AddComponent<SwipiePageCondition>().PageIndex = 2;
			var notDone = tutorial.gameObject.AddComponent<TutorialCompleteCondition>();
			notDone.PriorTutorials.Add(MatchTutorial);
			notDone.Negate = true;

			var chest = root.GetComponentInChildren<FreeGiftChestButton>(true).transform;
			var done = root.GetComponentInChildren<ChestRewardPopup>(true).transform.Find("Body/DoneButton").GetComponent<Button>();
			Stage(tutorial, "Welcome", Dialogue("Welcome, commander! Tap to begin.", true));
			Stage(tutorial, "Free chest", Dialogue("A free chest is waiting for you. Tap it!", false), Highlight(chest), Hand(chest), WaitFor(chest.GetComponent<Button>()));
			Stage(tutorial, "Reward", Dialogue("Your reward! Tap Done to collect it.", false), WaitFor(done));
			Stage(tutorial, "Training", Dialogue("Now learn to fight. Tap to start a training battle!", true));
			Stage(tutorial, "Start", Step<StartAIMatch>(s => s.ArenaId = 5000), Step<NextStep>());
		}

		/// <summary>
		/// The match's tutorial, once the front end's is done: a forced card onto the one open cell, an enemy unit to
		/// beat, a forced block formation, a weakened enemy wall and a short clock, to the end.
		/// </summary>
		static partial void BuildGameplayTutorial()
		{
			var objects = UnityEngine.SceneManagement.SceneManager.AllLoadedObjects();
			var hud = System.Linq.Enumerable.Last(objects, g => g.name == "HUD" && g.transform.parent == null);
			BuildTutorialUI(hud);
			Transform unitButton = hud.transform.Find("Bottom/UnitButton0Slot/UnitButton0"), blockButton = hud.transform.Find("Bottom/BlockButtonSlot/BlockButton");

			// From the wait for both players, before the hand is dealt onto the buttons.
			var tutorial = NewTutorial(MatchTutorial, null, typeof(GameStateTrigger));
			tutorial.gameObject.AddComponent<TutorialCompleteCondition>().PriorTutorials.Add(FrontEndTutorial);

			var persona = ScriptableObject.CreateInstance<AI_Persona>();
			persona.m_PersonaName = "Training";
			persona.m_DisplayName = "Training Bot";
			persona.m_StartingHitpoints = 3;
			persona.m_MaxLiveUnits = 1;
			persona.m_LanePlayChance = new[] { 1 };
			persona.m_ForcedDeckCards = new[] { 1001 };
			var open = new GameBoard.CellCoord { m_CellX = 4, m_CellZ = 1 };
			Stage(tutorial, "Setup", Step<ForcePlayerCard>(s => { s.CardId = 1001; s.Slot = 0; }), Step<DisableBoardCells>(s => s.Exceptions.Add(open)),
				Step<WaitForGameState>(s => s.State = GameManager.GameState.GAME));
			Stage(tutorial, "Intro", Step<SetAIPersona>(s => s.Persona = persona), Step<ControlAIPlayer>(s => s.EnableAIPlayer = false),
				Step<ControlSimulation>(s => { s.EnableSim = false; s.ResetOnStepEnd = true; }), Dialogue("Welcome to training! Tap to continue.", true));
			Stage(tutorial, "Deploy", Dialogue("Drag your card onto the open cell.", false), Highlight(unitButton), Hand(unitButton), Step<WaitForPlayerCommand>(s => s.Commandtype = UserCommand.Type.Unit));
			Stage(tutorial, "Enemy", Step<DeployUnit>(s => { s.CardId = 1001; s.x = 4; s.z = 10; }), Dialogue("An enemy! Your unit will fight it.", false), Step<WaitForUnitDeath>(s => s.Type = WaitForUnitDeath.ObjectType.Unit));
			Stage(tutorial, "Blocks", Step<EnableBoardCells>(), Step<ForceBlockFormation>(s => s.Formation = "-1,-1,-1,-1,-1\n-1,-1,-1,-1,-1\n-1,0,0,0,-1\n-1,-1,-1,-1,-1\n-1,-1,-1,-1,-1"),
				Dialogue("Place blocks to guard your lanes.", false), Highlight(blockButton), Hand(blockButton), Step<WaitForPlayerCommand>(s => s.Commandtype = UserCommand.Type.Block));
			Stage(tutorial, "Finish", Step<DealDamage>(s => s.Damage = 1), Step<SetGameTime>(s => s.Time = (Fix64)30), Step<ControlAIPlayer>(s => s.EnableAIPlayer = true),
				Dialogue("Their wall is cracked and 30 seconds are left. Win!", false), Step<WaitForGameState>(s => s.State = GameManager.GameState.GAME_OVER));
			Stage(tutorial, "Results", Step<WaitForGameEnd>());
		}

		static Tutorial NewTutorial(string name, Transform parent, System.Type trigger)
		{
			var tutorial = Object(name, parent, typeof(Tutorial), trigger).GetComponent<Tutorial>();
			tutorial.Name = name;
			return tutorial;
		}

		static void Stage(Tutorial tutorial, string name, params TutorialStep[] steps)
		{
			tutorial.Stages.Add(new TutorialStage { Name = name, Steps = new List<TutorialStep>(steps) });
		}

		static T Step<T>(System.Action<T> set = null) where T : TutorialStep
		{
			var step = ScriptableObject.CreateInstance<T>();
			step.name = typeof(T).Name;
			if (set != null) set(step);
			return step;
		}

		static DialogueStep Dialogue(string text, bool tapToDismiss)
		{
			return Step<DialogueStep>(s => { s.Text = text; s.TapToDismiss = tapToDismiss; s.Anchoring = DialogueStep.DialogueAnchoring.Middle; });
		}

		static HighlightUI Highlight(Transform target)
		{
			return Step<HighlightUI>(s => s.TargetUI = target);
		}

		static WaitForButtonClick WaitFor(Button button)
		{
			return Step<WaitForButtonClick>(s => s.TargetButton = button);
		}

		/// <summary>A hand that points at the target; it pops as it goes.</summary>
		static SpawnTappyHand Hand(Transform target)
		{
			return Step<SpawnTappyHand>(s => { s.Target = target; s.HandPrefab = TappyHand; s.Direction = SpawnTappyHand.PointerDirection.BottomRight; });
		}

		static GameObject s_TappyHand;
		static GameObject TappyHand
		{
			get
			{
				return s_TappyHand ?? (s_TappyHand = PageParts.Prefab(() =>
				{
					var hand = UI("TappyHand", null, typeof(Image), typeof(SoundCueTrigger));
					hand.GetComponent<Image>().sprite = GameAssets.BlankSprite();
					var pop = hand.GetComponent<SoundCueTrigger>();
					pop.m_sound = GameAudio.Pop;
					pop.m_playEvent = SoundTrigger.Event.Destroy;
					return hand;
				}));
			}
		}
	}
}
