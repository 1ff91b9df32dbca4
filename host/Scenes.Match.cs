/*
 * Builds the match's arena page and its Gameplay scene in code, and prints the local player's hand
 * and board to the console as text. The two partial methods at the top only forward to the nested
 * MatchScene builder. BuildGameplay creates objects in a fixed order: sound, camera, board
 * controls, walls, input and placement indicators, then the GameManager, which takes references to
 * the indicators and camera. The HUD and the match screens come last because they fill in more
 * GameManager fields. PrintHand and PrintBoard read live state from singletons and throw when no
 * local player exists. Buttons and triggers are hooked up by method-name strings, which must match
 * the target's methods.
 */
using System;
using System.Linq;
using DG.Tweening;
using DG.Tweening.Core;
using FixMath.NET;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	internal static partial class Scenes
	{
		/// <summary>
		/// Gives the partial method its body by forwarding to MatchScene, which keeps the match
		/// building in one nested class.
		/// </summary>
		static partial void BuildBattlePage(GameObject root) { MatchScene.BuildBattlePage(root); }
		static partial void BuildGameplay() { MatchScene.BuildGameplay(); }

		/// <summary>
		/// What the match's dock shows as pictures: the card on each unit button with its cost, and
		/// the block formation on the block button ('#' a brick, a letter a special block).
		/// </summary>
		internal static void PrintHand()
		{
			var player = Player.GetLocalPlayer();
			// A null local player means no match is running, so the printout fails loudly instead
			// of printing an empty hand.
			if (player == null) throw new InvalidOperationException("no match is being played");
			// Append puts the next-card button after the dock's slots, so the printout lists slots
			// 0 to 2 and then the upcoming card.
			foreach (var button in GameManager.s_Instance.m_UnitButtons.Append(GameManager.s_Instance.m_NextUnit))
			{
				var card = button.m_DeckCard.Details;
				// The note compares whole mana with the cost. For example, ManaInt 3 against a
				// cost of 4 appends "(not enough mana)", while 4 against 4 appends nothing.
				Console.WriteLine("[hand] " + button.name + ": " + card.DisplayName + " [" + card.Id + "] cost " + card.ManaCost + (player.ManaInt >= card.ManaCost ? "" : " (not enough mana)"));
			}
			var layout = player.CurrentBlockLayout;
			// With no formation there is nothing to draw, so the block line is left out entirely.
			if (layout == null) return;
			// Rows run z = 4 down to 0, so the top of the formation prints first. A negative cell
			// is empty, 0 is a brick, and any other value prints its block's initial. All-dot rows
			// are dropped, including one between filled rows. Bricks at (1,0), (2,0) and (2,1)
			// print as "..#../.##..".
			var rows = Enumerable.Range(0, 5).Reverse().Select(z => string.Concat(Enumerable.Range(0, 5).Select(x =>
				layout.m_Blocks[x, z] < 0 ? '.' : layout.m_Blocks[x, z] == 0 ? '#' : BlockControl.s_Instance.GetBlockData(layout.m_Blocks[x, z]).m_BlockName[0])))
				.Where(r => r != ".....");
			// The timer text appears only while FormationTimer is above zero, shown in whole
			// seconds from FormationTimerInt.
			Console.WriteLine("[hand] BlockButton: " + string.Join("/", rows) + (player.FormationTimer > Fix64.Zero ? " (ready in " + player.FormationTimerInt + " s)" : ""));
		}

		/// <summary>
		/// The board as the player sees it, the opponent's wall on top: 'o' your unit, 'x' an enemy
		/// unit, '#' your block, '=' an enemy block (a special block by its initial, upper case yours,
		/// lower case the enemy's), '~' a cell where nothing can be cast; then each unit with its health,
		/// what it does and its speed, what else lies on the board (residues, spells) and each damaged block.
		/// </summary>
		internal static void PrintBoard()
		{
			var board = GameBoard.s_Instance;
			if (board == null || Player.GetLocalPlayer() == null) throw new InvalidOperationException("no match is being played");
			// Ownership is decided by comparing with this id, so every 'o'/'x' and "your"/"enemy"
			// is relative to this client.
			int me = GameManager.s_LocalPlayerID;
			// Counting z down from TotalRows - 1 prints the far end first. Row 0 ends up at the
			// bottom of the output.
			for (int z = board.TotalRows - 1; z >= 0; z--)
			{
				var cells = Enumerable.Range(0, board.NumLanes).Select(x =>
				{
					var occupancy = board.GetCellOccupancy(x, z);
					// Units take precedence over blocks and cast disablers. A cell holding at
					// least one of the player's units prints 'o', even if enemy units share it.
					if (occupancy.m_Units.Count > 0) return occupancy.m_Units.Any(u => u.m_Owner == me) ? 'o' : 'x';
					if (occupancy.m_Block != null)
					{
						bool mine = occupancy.m_Block.m_Owner == me;
						// Types 0 and below are plain bricks. Only positive types are looked up in
						// BlockControl for an initial.
						if (occupancy.m_Block.m_Type <= 0) return mine ? '#' : '=';
						char initial = BlockControl.s_Instance.GetBlockData(occupancy.m_Block.m_Type).m_BlockName[0];
						return mine ? char.ToUpperInvariant(initial) : char.ToLowerInvariant(initial);
					}
					// '~' is shown only on cells with no unit and no block, so a disabler under a
					// unit or block does not appear.
					return occupancy.m_Cell.m_CastDisablers.Count > 0 ? '~' : '.';
				});
				// The row label is padded to two characters so rows 0 to 99 line up. Row 5 prints
				// as " 5".
				Console.WriteLine("[board] " + z.ToString().PadLeft(2) + " " + string.Join(" ", cells));
			}
			// FindObjectsOfType scans the whole scene. Behaviours whose GetUnit is null are
			// dropped, and sorting by name keeps the list order stable between calls.
			foreach (var unit in UnityEngine.Object.FindObjectsOfType<UnitBehaviour>().Select(b => b.GetUnit()).Where(u => u != null).OrderBy(u => u.name))
			{
				var card = GlobalConfig.Instance.GetCardDetails(unit.m_CardId);
				// Health is floored at 0, so a unit that took more damage than it had left prints
				// 0. Speed uses the invariant culture, so 2 prints as "2.0" with a dot whatever
				// the machine's locale.
				Console.WriteLine("[board] " + (unit.m_Owner == me ? "your " : "enemy ") + card.DisplayName + " lane " + unit.m_CurrentLane + " row " + unit.m_CurrentRow
					+ " health " + Math.Max(0, (int)unit.m_Health) + "/" + (int)unit.m_MaxHealth + " " + unit.GetUnitBehaviour().State + " speed " + ((float)unit.GetUnitBehaviour().CurrentMoveSpeed).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture));
			}
			// GetComponentsInChildren also returns nested transforms, so the parent test keeps
			// only direct children of the dynamic root, and units are excluded. Cutting the name
			// at '(' removes Unity's "(Clone)" suffix, so "Mark(Clone)" lists as "Mark". Each
			// entry's cell comes from its fixed-point position.
			var effects = GameManager.s_Instance.m_DynamicObjectsRoot.GetComponentsInChildren<FixedTransform>().Where(t => t.transform.parent == GameManager.s_Instance.m_DynamicObjectsRoot && t.GetComponent<Unit>() == null)
				.Select(t => (t.name.Split('(')[0], board.GetCellCoordForPosition(t.m_Position))).Select(e => e.Item1 + " at " + e.Item2.m_CellX + "," + e.Item2.m_CellZ).ToList();
			if (effects.Count > 0) Console.WriteLine("[board] on the board: " + string.Join("; ", effects));
			// Only blocks sitting on a cell and below full health are listed. They are sorted by
			// row, then lane, matching the grid's reading order.
			foreach (var block in UnityEngine.Object.FindObjectsOfType<Block>().Where(b => b.m_Cell != null && b.m_Health < b.m_MaxHealth).OrderBy(b => b.m_Cell.m_CellZ).ThenBy(b => b.m_Cell.m_CellX))
			{
				Console.WriteLine("[board] " + (block.m_Owner == me ? "your " : "enemy ") + BlockControl.s_Instance.GetBlockData(block.m_Type).m_BlockName + " lane " + block.m_Cell.m_CellX + " row " + block.m_Cell.m_CellZ
					+ " health " + (int)block.m_Health + "/" + (int)block.m_MaxHealth);
			}
		}

		/// <summary>
		/// The match: the arena page of the front end (arena select, finding an opponent) and the
		/// "Gameplay" scene (board, simulation managers, input, HUD, intro and results screens).
		/// </summary>
		static class MatchScene
		{
			/// <summary>Screen heights (pixels) of the HUD rows; the match camera puts the board between them.</summary>
			const float HandRowY = 200f, TransitionLineY = 420f, TopRowY = 1750f;

			/// <summary>The arena page: its battle button, the arena select and the finding-opponent popups.</summary>
			internal static void BuildBattlePage(GameObject root)
			{
				var screen = root.AddComponent<BattleScreen>();
				// The body gets a CanvasGroup and is registered as the frame content's body, so
				// the frame can handle the page's contents as one group.
				var body = UI("Body", root.transform, typeof(CanvasGroup));
				root.GetComponent<FrameContent>().m_BodyGameObject = body;
				// The battle button opens the arena select popup through the BattleScreen handler.
				Wire(UI("BattleButton", body.transform, typeof(Button)), screen, "UI_ArenaSelect");

				var select = PageParts.ActivePopup("ArenaSelect", root.transform);
				var arenas = select.gameObject.AddComponent<ArenaSelectController>();
				var swipie = UI("Arenas", select.m_Body.transform, typeof(SwipieController), typeof(Swipie)).GetComponent<Swipie>();
				// The pages lie side by side, each a screen wide, the first covering the screen from its left edge
				// once the page sits in the frame (centred on the screen).
				var pages = (RectTransform)UI("Content", swipie.transform).transform;
				// Screen.height is an integer, so the half is integer division. A 1920-pixel-high
				// screen gives y = 1000 - 960 = 40.
				pages.sizeDelta = new Vector2(Screen.width, 1200f);
				pages.localPosition = new Vector3(0f, 1000f - Screen.height / 2, 0f);
				swipie.m_ContentRoot = pages.gameObject;
				arenas.m_Swipie = swipie;
				arenas.m_AreaInfoSwipieRoot = swipie.gameObject;
				arenas.m_ArenaInfoPrefab = MatchPrefabs.ArenaInfo;
				arenas.m_BasePopup = select;
				// Wire returns the button, so the enabled enter button can be stored and given its
				// own cost text.
				arenas.m_EnterArenaButton = Wire(UI("EnterArenaButton", select.m_Body.transform, typeof(Button)), arenas, "UI_EnterSelectedArena");
				arenas.m_EntryCostString = PageParts.Text("Cost", arenas.m_EnterArenaButton.transform, "");
				// The disabled twin has no click handler, but it carries its own Cost text so the
				// price can show either way.
				arenas.m_DisabledEnterArenaButton = UI("DisabledEnterArenaButton", select.m_Body.transform, typeof(Button));
				arenas.m_DisabledEntryCostString = PageParts.Text("Cost", arenas.m_DisabledEnterArenaButton.transform, "");
				Wire(UI("CancelButton", select.m_Body.transform, typeof(Button)), arenas, "UI_Cancel");
				screen.m_ArenaSelectPopup = select;

				var finding = PageParts.ActivePopup("FindingOpponent", root.transform);
				var search = finding.gameObject.AddComponent<FindingOpponentScreen>();
				search.m_SelfPopup = finding;
				search.m_StatusText = PageParts.Text("Status", finding.m_Body.transform, "");
				Wire(UI("PlayAIButton", finding.m_Body.transform, typeof(Button)), search, "UI_ForceAIMatch");
				Wire(UI("CancelButton", finding.m_Body.transform, typeof(Button)), search, "UI_Cancel");
				screen.m_FindingOpponentPopup = finding;
				// The BattleScreen and the arena select both hold the same finding-opponent popup,
				// so either one can open it.
				arenas.m_FindingOpponentPopup = finding;
			}

			/// <summary>The frame's popup for an arena entry the player cannot pay.</summary>
			internal static PopupBase NotEnoughCoinsPopup(Transform frame)
			{
				var popup = PageParts.Popup("NotEnoughCoins", frame);
				PageParts.Text("Message", popup.m_Body.transform, "Not enough coins!");
				// The OK button only calls the popup's own OnDismiss. The caller receives the
				// popup and decides when to show it.
				Wire(UI("OkButton", popup.m_Body.transform, typeof(Button)), popup, "OnDismiss");
				return popup;
			}

			/// <summary>The scene the match is played in.</summary>
			internal static void BuildGameplay()
			{
				Object("AudioManager", null, typeof(AudioManager));
				Object("MusicPlayer", null, typeof(MusicPlayer));

				var camera = Object("Main Camera", null, typeof(Camera), typeof(Shake), typeof(GameCamera));
				camera.tag = "MainCamera";
				// Raised 18 units and set back 17, tilted 45 degrees down, the camera looks onto
				// the board from the player's side.
				camera.transform.position = new Vector3(0f, 18f, -17f);
				camera.transform.rotation = Quaternion.Euler(45f, 0f, 0f);
				var shake = camera.GetComponent<Shake>();
				// The shake moves the camera object itself, on all three axes equally (AxisScale
				// one), with intensity 0.1 for 0.3 seconds.
				shake.m_Target = camera;
				shake.m_AxisScale = Vector3.one;
				shake.m_Intensity = 0.1f;
				shake.m_Duration = 0.3f;

				// The board side: the board and its controls, then the input that reads touches on it.
				var board = Object("Board", null, typeof(GameBoard), typeof(BoardTheme)).GetComponent<GameBoard>();
				// The offset is half a cell on x and z, built from Fix64 operations instead of a
				// float literal so it stays in fixed-point.
				board.m_Offset = new FixVector3(Fix64.One / (Fix64)2, Fix64.Zero, Fix64.One / (Fix64)2);
				board.m_CellPrefab = MatchPrefabs.Cell;
				board.m_Theme = board.GetComponent<BoardTheme>();
				var blocks = Object("BlockControl", null, typeof(BlockControl)).GetComponent<BlockControl>();
				blocks.m_BlockPrefab = MatchPrefabs.Block;
				blocks.m_BlockDictionary = MatchPrefabs.BlockTypes();
				// The formations come from the BlockFormations text asset in Resources. If it is
				// absent, Resources.Load returns null.
				blocks.m_FormationConfig = Resources.Load<TextAsset>("BlockFormations");
				blocks.m_CannotPlaceBlockIndicatorObject = MatchPrefabs.Marker("CannotPlaceBlock");
				var units = Object("UnitControl", null, typeof(UnitControl)).GetComponent<UnitControl>();
				units.m_HealthBarPrefab = MatchPrefabs.HealthBar;
				units.m_UnitSpawnParticleEffect = MatchPrefabs.Marker("SpawnEffect");
				units.m_FriendlyUnitScoreEffect = MatchPrefabs.Marker("FriendlyScoreEffect");
				units.m_EnemyUnitScoreEffect = MatchPrefabs.Marker("EnemyScoreEffect");
				units.m_TiltUnitsAmount = 20f;
				// Three straight-line curves drive a unit's drop. Height goes from 1 to 0,
				// horizontal scale from 0.5 to 1, and vertical scale from 1.5 to 1 over the fall.
				units.m_UnitFallHeightCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
				units.m_UnitFallXZCurve = AnimationCurve.Linear(0f, 0.5f, 1f, 1f);
				units.m_UnitFallYCurve = AnimationCurve.Linear(0f, 1.5f, 1f, 1f);
				units.m_LocalPlayerHurtFlashColour = Color.red;
				units.m_RemotePlayerHurtFlashColour = Color.red;
				var score = Object("BoardScore", null, typeof(BoardScoreController));
				var flash = Object("scoreFlash", score.transform);
				// Each side gets ten lane squares named laneSquareSingle_0 to _9 under
				// scoreFlash/player and scoreFlash/opponent. All start hidden.
				foreach (string side in new[] { "player", "opponent" })
				{
					var lanes = Object(side, flash.transform);
					for (int lane = 0; lane < 10; lane++) Object("laneSquareSingle_" + lane, lanes.transform).SetActive(false);
				}
				BuildWalls();

				// Built before the GameManager, whose Start hides the indicators: their own Start has
				// then already registered them as the instances the buttons use.
				var input = Object("GameInput", null, typeof(GameInputManager)).GetComponent<GameInputManager>();
				input.m_UnitDeployMarker = MatchPrefabs.DeployMarker;
				input.m_BlockMarkerPreview = MatchPrefabs.Marker("BlockMarkerPreview");
				// The cannot-cast areas are empty child objects of the input manager, one per
				// side.
				input.m_CannotCastAreaPlayer = Object("CannotCastPlayerSide", input.transform);
				input.m_CannotCastAreaOpponent = Object("CannotCastOpponentSide", input.transform);
				var plane = Object("InputPlane", input.transform, typeof(GameInputPlane), typeof(BoxCollider));
				plane.layer = LayerMask.NameToLayer("InputPlane");
				// The collider is 200 by 200 and 0.01 thick, a flat target for touch rays on the
				// InputPlane layer that is far larger than the board.
				plane.GetComponent<BoxCollider>().size = new Vector3(200f, 0.01f, 200f);
				var unitIndicator = Object("UnitPlacementIndicator", input.transform, typeof(UnitPlaceIndictor)).GetComponent<UnitPlaceIndictor>();
				unitIndicator.m_OffsetTransform = Object("Offset", unitIndicator.transform).transform;
				// The labels above the indicators: "mana/cost" of a card not yet affordable, and the formation timer.
				Object("Cost", unitIndicator.transform, typeof(TextMeshPro), typeof(CostIndicator));
				var blockIndicator = Object("BlockPlacementIndicator", input.transform, typeof(BlockPlaceIndictor)).GetComponent<BlockPlaceIndictor>();
				blockIndicator.m_Formation = Object("Formation", blockIndicator.transform, typeof(BlockFormation)).GetComponent<BlockFormation>();
				Object("Timer", blockIndicator.transform, typeof(TextMeshPro), typeof(BlockTimeToCastIndicator));
				// A separate object with its own camera and formation renders the block card's
				// preview.
				var preview = Object("BlockCardScene", null, typeof(BlockCardScene)).GetComponent<BlockCardScene>();
				preview.m_Scene = preview.gameObject;
				preview.m_Camera = Object("PreviewCamera", preview.transform, typeof(Camera)).GetComponent<Camera>();
				preview.m_BlockFormation = Object("Formation", preview.transform, typeof(BlockFormation)).GetComponent<BlockFormation>();

				var game = Object("Game", null, typeof(GameManager)).GetComponent<GameManager>();
				// Dynamic objects are parented under the Game object. PrintBoard reads this root's
				// direct children to list effects.
				game.m_DynamicObjectsRoot = Object("DynamicObjects", game.transform).transform;
				game.m_PlayerPrefab = MatchPrefabs.Player;
				game.m_BlockPlacementIndicator = blockIndicator;
				game.m_UnitPlacementIndicator = unitIndicator;
				game.m_GameCamera = camera.GetComponent<GameCamera>();
				// An empty array is assigned rather than leaving the field null, so there are no
				// extra prefabs to register.
				game.m_RegisterPrefabs = new GameObject[0];
				game.m_MakeUnitsQueue = true;
				// Queueing is on. A unit placed on an occupied cell uses the JoinEndOfQueue mode.
				game.m_UnitPlacedOnOccupiedCellBehaviour = GameManager.UnitPlacedOnOccupiedCellBehaviour.JoinEndOfQueue;
				game.m_NotEnoughMana = MatchPrefabs.Indicator<GenericIndicatorBehaviour>("NotEnoughMana", "Not enough mana!");
				game.m_TooSoonToPlace = MatchPrefabs.Indicator<GenericIndicatorBehaviour>("TooSoonToPlace", "Not ready yet!");
				game.m_CannotPlaceHere = MatchPrefabs.Indicator<GenericIndicatorBehaviour>("CannotPlaceHere", "Can't place here!");
				game.m_SpendMana = MatchPrefabs.SpendMana;
				// The wall-damage indicator is built with an empty text, unlike the three message
				// indicators above.
				game.m_WallDamage = MatchPrefabs.Indicator<WallDamageIndicatorBehaviour>("WallDamage", "");

				// Both calls need the GameManager built above, because they assign its canvas
				// roots, buttons and screens.
				BuildHud(game);
				BuildMatchScreens(game);
			}

			/// <summary>Each side's wall: a visual for each range of its hit points (a hit tints the shown one's renderers).</summary>
			static void BuildWalls()
			{
				foreach (bool local in new[] { true, false })
				{
					var wall = Object(local ? "PlayerWall" : "OpponentWall", null, typeof(WallController)).GetComponent<WallController>();
					wall.m_LocalPlayer = local;
					// Hit-point ranges 8-10, 5-7, 1-4 and 0 cover 0 to 10 with no overlap. A wall
					// at 6 falls in 5-7 and shows "Cracked".
					wall.m_DamageStates = new[] { ("Intact", 8, 10), ("Cracked", 5, 7), ("Crumbling", 1, 4), ("Fallen", 0, 0) }.Select(state =>
					{
						var visual = Object(state.Item1, wall.transform, typeof(MeshRenderer));
						// Each visual gets a fresh Material as its shared material. A tint on one
						// state's material leaves the other states and walls unchanged.
						visual.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "Wall" };
						return new WallController.DamageState { m_VisualObject = visual, m_ScoreRange = new WallController.DamageState.ScoreRange { m_Min = state.Item2, m_Max = state.Item3 } };
					}).ToArray();
				}
			}

			/// <summary>The match HUD: the clock, scores and opponent on top, mana, hand and blocks at the bottom, the taunts.</summary>
			static void BuildHud(GameManager game)
			{
				var hud = UI("HUD", null, typeof(Canvas));
				game.m_IndicatorCanvas = hud.GetComponent<Canvas>();
				// All HUD rows are placed at x = 540. The top row sits at TopRowY and the clock
				// above it at 1850.
				var top = At(UI("Top", hud.transform), 540f, TopRowY);
				game.m_TopCanvasRoot = top;
				var time = At(UI("Time", top.transform, typeof(TimeIndicator)), 540f, 1850f).GetComponent<TimeIndicator>();
				time.m_TimeText = PageParts.Text("Text", time.transform, "");
				// The clock flashes from 30 seconds, the same figure as the time-warning text
				// below.
				time.m_FlashStartTime = 30;
				game.m_OpponentNameText = PageParts.Text("OpponentName", top.transform, "");
				game.m_OpponentNameText.gameObject.AddComponent<OpponentNameText>();
				game.m_OpponentLevelText = PageParts.Text("OpponentLevel", top.transform, "");
				game.m_OpponentAvatar = Avatar("OpponentAvatar", top.transform);
				foreach (bool local in new[] { true, false })
				{
					// One score indicator and one heart bar per side, each flagged local or not,
					// so the same types serve both players.
					var indicator = UI(local ? "PlayerScore" : "OpponentScore", top.transform, typeof(ScoreIndicator)).GetComponent<ScoreIndicator>();
					indicator.m_LocalPlayer = local;
					indicator.m_ScoreTextTMPro = PageParts.Text("Text", indicator.transform, "");
					// The side's hearts, two hit points a heart; the bar shakes on a loss.
					var hearts = UI(local ? "PlayerHearts" : "OpponentHearts", top.transform, typeof(HeartBarController)).GetComponent<HeartBarController>();
					hearts.m_LocalPlayer = local;
					hearts.m_HeartsContainer = hearts.transform;
					hearts.m_HeartPrefab = Heart();
					hearts.m_ShakeAnim = PageParts.Tween(hearts.gameObject, DOTweenAnimationType.ShakePosition, 0.3f, new Vector3(10f, 10f, 0f));
				}
				// Who takes the lead: a banner for each side that shows for a moment.
				var status = UI("Status", top.transform, typeof(PlayerStatusText)).GetComponent<PlayerStatusText>();
				status.m_PlayerInLeadObject = Banner("PlayerLeads", status.transform, "You lead!");
				status.m_EnemyInLeadObject = Banner("OpponentLeads", status.transform, "Opponent leads!");
				// The match clock's last seconds, 5 down to 1, each its own number.
				var countdown = UI("Countdown", hud.transform, typeof(TimeCountdownBehaviour)).GetComponent<TimeCountdownBehaviour>();
				// Range 1..5 reversed gives settings for 5, 4, 3, 2 and 1 in that order. Each uses
				// its number as text and has a hidden banner named Second5 to Second1.
				countdown.m_TimeSettings = Enumerable.Range(1, 5).Reverse().Select(second => new TimeSetting { m_Time = second, m_Text = second.ToString(),
					m_Object = Banner("Second" + second, countdown.transform, "") }).ToList();
				var flash = UI("HurtFlash", hud.transform, typeof(Image), typeof(UIHurtFlash)).GetComponent<Image>();
				flash.sprite = GameAssets.BlankSprite("HurtFlash");
				// The hurt-flash image starts disabled, so nothing covers the HUD until a flash
				// turns it on.
				flash.enabled = false;
				game.m_ActivateRushUIElement = PageParts.Text("Rush", top.transform, "Rush! Mana charges faster").gameObject;
				// The rush and time-warning texts exist from the start but stay hidden until the
				// match turns them on.
				game.m_ActivateRushUIElement.SetActive(false);
				game.m_ActivateTimeWarningUIElement = PageParts.Text("TimeWarning", top.transform, "30 seconds left!").gameObject;
				game.m_ActivateTimeWarningUIElement.SetActive(false);
				BuildTaunts(game, top.transform);

				var bottom = At(UI("Bottom", hud.transform), 540f, HandRowY);
				game.m_BottomCanvasRoot = bottom;
				// The mana bar sits at y = 60, inside the bottom row at HandRowY = 200. Full,
				// Boost and CastCost are its children.
				var mana = At(UI("Mana", bottom.transform, typeof(ManaBarController)), 540f, 60f).GetComponent<ManaBarController>();
				mana.m_ManaValueText = PageParts.Text("Value", mana.transform, "");
				mana.m_ProgressBar = UI("Bar", mana.transform, typeof(Image)).GetComponent<Image>();
				mana.m_MaxManaDisplay = UI("Full", mana.transform);
				var boost = PageParts.Text("Boost", mana.transform, "");
				boost.gameObject.AddComponent<PlayerManaBoostDisplay>().m_Text = boost;
				var cost = UI("CastCost", mana.transform, typeof(ManaCastIndicator)).GetComponent<ManaCastIndicator>();
				cost.ManaCostFracIndicator = UI("Fill", cost.transform, typeof(Image)).GetComponent<Image>();
				// The transition line is an empty object at y = 420. Every dock button receives it
				// as m_CardToUnitTransitionLine.
				var line = At(UI("TransitionLine", bottom.transform), 540f, TransitionLineY).transform;

				// The next-card preview sits at x = 90 with input disabled. It is kept out of
				// m_UnitButtons and only listed by PrintHand.
				var next = DeployButton<UnitButton>("NextUnit", bottom.transform, 90f, line);
				next.m_DisableInput = true;
				next.m_CostDisplay = PageParts.Text("Cost", next.transform, "");
				game.m_NextUnit = next;
				game.m_UnitButtons = new UnitButton[3];
				for (int slot = 0; slot < 3; slot++)
				{
					// Slots are spaced 200 apart: x = 270, 470 and 670 for slots 0 to 2. The block
					// button follows at 950.
					var button = DeployButton<UnitButton>("UnitButton" + slot, bottom.transform, 270f + 200f * slot, line);
					button.m_CardSlot = slot;
					button.m_CostDisplay = PageParts.Text("Cost", button.transform, "");
					// The slot's NextCardAnimator flies a card from the next-card button to this
					// slot over 0.3 seconds.
					var flight = button.GetComponent<NextCardAnimator>();
					flight.m_OriginalNextCard = (RectTransform)next.transform;
					flight.m_TargetCardSlot = (RectTransform)button.transform;
					flight.m_AnimTime = 0.3f;
					game.m_UnitButtons[slot] = button;
				}
				var blocks = DeployButton<BlockButton>("BlockButton", bottom.transform, 950f, line);
				// The formation on the block button: a 5 by 5 grid of cells (Cell_X_Z), each shown where the formation has a block.
				var layout = UI("Layout", blocks.transform, typeof(UIFormationLayout)).GetComponent<UIFormationLayout>();
				var block = GameAssets.BlankSprite("Block");
				// Index i maps to x = i % 5 and z = i / 5, so i = 7 gives Cell_2_1. The 25 cells
				// share one sprite.
				layout.m_LayoutBlocks = Enumerable.Range(0, 25).Select(i => UI("Cell_" + i % 5 + "_" + i / 5, layout.transform, typeof(Image)).GetComponent<Image>()).ToArray();
				foreach (var cell in layout.m_LayoutBlocks) cell.sprite = block;
				blocks.m_Layout = layout;
				// The block button and the GameManager hold the same layout object.
				game.m_CurrentFormationLayout = layout;
			}

			/// <summary>The heart prefab of the heart bars: its image shows a full, half or empty heart.</summary>
			static HeartBarHeart Heart()
			{
				// Built through MatchPrefabs.Once under the name "Heart". Both heart bars receive
				// the HeartBarHeart on the object it returns.
				return MatchPrefabs.Once("Heart", () =>
				{
					var heart = UI("Heart", null, typeof(Image), typeof(HeartBarHeart)).GetComponent<HeartBarHeart>();
					heart.m_FillImage = heart.GetComponent<Image>();
					heart.m_FullHeart = GameAssets.BlankSprite("HeartFull");
					heart.m_HalfHeart = GameAssets.BlankSprite("HeartHalf");
					heart.m_EmptyHeart = GameAssets.BlankSprite("HeartEmpty");
					return heart.gameObject;
				}).GetComponent<HeartBarHeart>();
			}

			/// <summary>A text hidden until shown, whose punch tween hides it again when done.</summary>
			static GameObject Banner(string name, Transform parent, string text)
			{
				var banner = PageParts.Text(name, parent, text).gameObject;
				// The punch tween's completion calls SetActive(false) on the banner, so the banner
				// hides itself after each 1.5-second showing.
				PageParts.Tween(banner, DOTweenAnimationType.PunchScale, 1.5f, new Vector3(0.2f, 0.2f, 0f)).onComplete.AddPersistentListener(banner, "SetActive", false);
				// Banners start inactive and appear only when something activates them.
				banner.SetActive(false);
				return banner;
			}


			/// <summary>A card in the dock: its touch handlers wired as the prefab's EventTrigger holds them.</summary>
			static T DeployButton<T>(string name, Transform parent, float x, Transform transitionLine) where T : BaseDeployButton
			{
				// The slot is placed at (x, HandRowY) and the button inside it at the same world
				// point, so each button sits exactly on its slot.
				var go = At(UI(name, At(UI(name + "Slot", parent), x, HandRowY).transform, typeof(T), typeof(EventTrigger)), x, HandRowY);
				var button = go.GetComponent<T>();
				button.m_CardToUnitTransitionLine = transitionLine;
				// Animation names are given as strings and must match the states the button plays.
				button.m_OnReadyAnimation = "OnReady";
				button.m_CallToActionAnimatiom = "CallToAction";
				button.m_UnitImage = UI("Image", go.transform, typeof(Image)).GetComponent<Image>();
				button.m_TimerOverlay = UI("Timer", go.transform, typeof(Image)).GetComponent<Image>();
				button.m_SelectedIndicator = UI("Selected", go.transform, typeof(Image));
				button.m_SelectedIndicator.GetComponent<Image>().color = Color.yellow;
				var trigger = go.GetComponent<EventTrigger>();
				// Five triggers map pointer down, drag, pointer up, end of drag and click to the
				// button's handlers of those names.
				foreach (var pair in new[] { (EventTriggerType.PointerDown, "OnTouchDown"), (EventTriggerType.Drag, "Reposition"), (EventTriggerType.PointerUp, "OnTouchReleased"), (EventTriggerType.EndDrag, "OnDragFinished"), (EventTriggerType.PointerClick, "OnClicked") })
				{
					var entry = new EventTrigger.Entry { eventID = pair.Item1 };
					entry.callback.AddPersistentListener(button, pair.Item2);
					trigger.triggers.Add(entry);
				}
				return button;
			}

			/// <summary>The taunt button, the taunts to pick from and where each side's taunt shows.</summary>
			static void BuildTaunts(GameManager game, Transform top)
			{
				var taunts = UI("Taunts", top, typeof(TauntController)).GetComponent<TauntController>();
				game.m_TauntController = taunts;
				// Four placeholder taunts, "Taunt 1" to "Taunt 4", all with white fill. The loop
				// below makes one button per taunt.
				taunts.m_Taunts = Enumerable.Range(0, 4).Select(i => new TauntController.Taunt { m_Text = "Taunt " + (i + 1), m_FillColour = Color.white }).ToArray();
				Wire(At(UI("TauntButton", taunts.transform, typeof(Button)), 1000f, 1850f), taunts, "UI_ShowButtons");
				taunts.m_CloseButton = Wire(UI("CloseButton", taunts.transform, typeof(Button)), taunts, "UI_HideButtons");
				// The close button starts hidden. The taunt button calls UI_ShowButtons, and the
				// close button calls UI_HideButtons.
				taunts.m_CloseButton.SetActive(false);
				taunts.m_ButtonsContainer = UI("Buttons", taunts.transform);
				for (int i = 0; i < taunts.m_Taunts.Length; i++)
				{
					var button = UI("Taunt" + (i + 1), taunts.m_ButtonsContainer.transform, typeof(Button), typeof(TauntButtonContent));
					// The index is passed as a fixed argument of the persistent call, so each
					// button sends its own taunt number. The content component holds the same
					// index.
					button.GetComponent<Button>().onClick.AddPersistentListener(taunts, "UI_SendTaunt", i);
					button.GetComponent<TauntButtonContent>().m_TauntIndex = i;
				}
				foreach (bool local in new[] { true, false })
				{
					var display = UI(local ? "PlayerTaunt" : "OpponentTaunt", taunts.transform, typeof(TauntDisplay)).GetComponent<TauntDisplay>();
					display.m_TargetGameObject = UI("Bubble", display.transform);
					display.m_Text = PageParts.Text("Text", display.m_TargetGameObject.transform, "");
					// Each display's text sits inside its Bubble object, and the display targets
					// that bubble object.
					if (local) taunts.m_LocalDisplay = display; else taunts.m_OpponentDisplay = display;
				}
			}

			/// <summary>The full screens around the match: waiting for the opponent, the VS intro, the results, the time-out and network errors.</summary>
			static void BuildMatchScreens(GameManager game)
			{
				var screens = UI("Screens", null, typeof(Canvas));
				game.m_VsWaitingOpponentScreen = PageParts.Text("WaitingForOpponent", screens.transform, "Waiting for opponent...").gameObject;
				// Cancelling the wait calls the GameManager's UI_CancelWaitForOpponent.
				Wire(UI("CancelButton", game.m_VsWaitingOpponentScreen.transform, typeof(Button)), game, "UI_CancelWaitForOpponent");

				var intro = UI("VsIntro", screens.transform, typeof(VsIntroManager)).GetComponent<VsIntroManager>();
				intro.m_LocalPlayerNameText = PageParts.Text("PlayerName", intro.transform, "");
				intro.m_OpponentNameText = PageParts.Text("OpponentName", intro.transform, "");
				// Both the intro and the HUD put an OpponentNameText on their opponent name text.
				intro.m_OpponentNameText.gameObject.AddComponent<OpponentNameText>();
				intro.m_PlayerAvatar = Avatar("PlayerAvatar", intro.transform);
				intro.m_OpponentAvatar = Avatar("OpponentAvatar", intro.transform);
				var arena = UI("Arena", intro.transform, typeof(ArenaDetailsSetter)).GetComponent<ArenaDetailsSetter>();
				arena.m_TitleText = PageParts.Text("Name", arena.transform, "");
				arena.m_PreviewImage = UI("Picture", arena.transform, typeof(Image)).GetComponent<Image>();
				game.m_VsIntroScreen = intro.gameObject;

				game.m_OpponentTimedOutPopup = PageParts.Text("OpponentTimedOut", screens.transform, "Your opponent did not respond").gameObject;
				// The timed-out popup's OK button calls ExitGame. The popup and the network error
				// screen start hidden.
				Wire(UI("OkButton", game.m_OpponentTimedOutPopup.transform, typeof(Button)), game, "ExitGame");
				game.m_OpponentTimedOutPopup.SetActive(false);
				game.m_NetworkErrorScreen = PageParts.Text("NetworkError", screens.transform, "Connection problem").gameObject;
				game.m_NetworkErrorScreen.SetActive(false);
				// An online match's warnings: no turn from the opponent for a while (then a quit button), and states out of step.
				var issues = UI("ConnectionIssues", screens.transform, typeof(ConnectionIssues)).GetComponent<ConnectionIssues>();
				issues.m_ConnectionIssuesObject = PageParts.Text("Warning", issues.transform, "Waiting for your opponent's connection...").gameObject;
				// A BasicButton hands its Button its own click event, which holds the persistent call.
				issues.m_QuitButton = UI("QuitButton", issues.m_ConnectionIssuesObject.transform, typeof(Button), typeof(BasicButton)).GetComponent<BasicButton>();
				// The BasicButton needs its Button and a click event. The event is created here
				// before the quit call is added.
				issues.m_QuitButton.m_SubElements.m_Button = issues.m_QuitButton.GetComponent<Button>();
				issues.m_QuitButton.m_OnClicked = new Button.ButtonClickedEvent();
				issues.m_QuitButton.m_OnClicked.AddPersistentListener(issues, "UI_QuitGame");
				issues.m_ConnectionIssuesObject.SetActive(false);
				var desync = UI("Desync", screens.transform, typeof(DesyncIndicator)).GetComponent<DesyncIndicator>();
				desync.m_DesyncIssuesObject = PageParts.Text("Warning", desync.transform, "Out of sync").gameObject;
				desync.m_DesyncIssuesObject.SetActive(false);

				var results = UI("VsResults", screens.transform, typeof(VsResultsManager)).GetComponent<VsResultsManager>();
				game.m_VsResultsScreen = results.gameObject;
				// The results screen gets a PlayableDirector added in code, and this builder
				// assigns no asset to it.
				results.m_ScreenAnimationDirector = results.gameObject.AddComponent<UnityEngine.Playables.PlayableDirector>();
				results.m_ResultText = PageParts.Text("Result", results.transform, "");
				var picture = UI("ResultPicture", results.transform, typeof(LocalPlayerResultDisplay)).GetComponent<LocalPlayerResultDisplay>();
				picture.m_WinnerImage = GameAssets.BlankSprite("Winner");
				picture.m_LoserImage = GameAssets.BlankSprite("Loser");
				picture.m_DrawImage = GameAssets.BlankSprite("Draw");
				foreach (bool local in new[] { true, false })
				{
					var side = UI(local ? "Player" : "Opponent", results.transform);
					var win = UI("Winner", side.transform);
					var name = PageParts.Text("Name", side.transform, "");
					var avatar = Avatar("Avatar", side.transform);
					var points = PageParts.Text("Score", side.transform, "");
					// The same six objects are built per side. The local flag decides which
					// results fields they fill.
					if (local) { results.m_LocalPlayerWinObject = win; results.m_LocalPlayerName = name; results.m_LocalPlayerAvatar = avatar; results.m_LocalPlayerScore = points; }
					else { results.m_RemotePlayerWinObject = win; results.m_RemotePlayerName = name; results.m_RemotePlayerAvatar = avatar; results.m_RemotePlayerScore = points; }
				}
				var reward = UI("Reward", results.transform);
				results.m_MainRewardContainerObject = reward;
				results.m_MainRewardNameText = PageParts.Text("Name", reward.transform, "");
				results.m_MainRewardIcon = UI("Icon", reward.transform, typeof(Image)).GetComponent<Image>();
				results.m_MainRewardIconLose = UI("LoseIcon", reward.transform, typeof(Image)).GetComponent<Image>();
				results.m_RewardGlowObject = UI("Glow", reward.transform);
				// The lose text and the slots-full text start hidden. The reward container and its
				// glow have no initial state set here.
				results.m_MainRewardLoseObject = PageParts.Text("NoChest", results.transform, "No chest this time").gameObject;
				results.m_MainRewardLoseObject.SetActive(false);
				results.m_ChestSlotsFullObject = PageParts.Text("ChestSlotsFull", results.transform, "Chest slots full").gameObject;
				results.m_ChestSlotsFullObject.SetActive(false);
				results.m_CoinAwardText = PageParts.Text("Coins", results.transform, "");
				results.m_ArenaXPAwardedText = PageParts.Text("ArenaXP", results.transform, "");
				results.m_NormalBlocksAwardedText = PageParts.Text("Bricks", results.transform, "");
				results.m_SpecialBlocksAwardedText = PageParts.Text("ManaBricks", results.transform, "");
				Wire(UI("ContinueButton", results.transform, typeof(Button)), results, "OnDone");
			}

			static AvatarImage Avatar(string name, Transform parent)
			{
				// The Image and the AvatarImage share one object, and the AvatarImage is given
				// that Image to draw into.
				var avatar = UI(name, parent, typeof(Image), typeof(AvatarImage)).GetComponent<AvatarImage>();
				avatar.m_Image = avatar.GetComponent<Image>();
				return avatar;
			}

			/// <summary>The button's onClick calls the method, as the scene's persistent call does.</summary>
			static GameObject Wire(GameObject button, UnityEngine.Object target, string method)
			{
				// Returns the button so callers can store it, as for m_EnterArenaButton and the
				// taunt close button.
				button.GetComponent<Button>().onClick.AddPersistentListener(target, method);
				return button;
			}

			/// <summary>Puts a UI object at a screen point (the canvases overlay the screen).</summary>
			static GameObject At(GameObject ui, float x, float y)
			{
				// This sets the world position. The rows use screen pixels such as x = 540 and y =
				// 1750 because of the overlay canvases.
				ui.transform.position = new Vector3(x, y, 0f);
				return ui;
			}
		}
	}
}
