using System;
using System.Collections.Generic;
using System.Linq;
using FixMath.NET;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// The assets a match loads: the card prefabs linked from GlobalConfig's CardAssetLinks, the
	/// debug settings a build ships with, the default AI persona, and the prefabs the "Gameplay"
	/// scene links (board cell, block, indicators, health bar, ...). Each prefab is a GameObject
	/// with the components the code looks up; art is left out.
	/// </summary>
	internal static class MatchPrefabs
	{
		const int FireballCard = 1008, RowLaserCard = 1011, ArcherCard = 1002;
		const int JumperCard = 1004, DodgerCard = 1006, EggLayerCard = 1009, RepairerCard = 1010;
		const int UpgradeCard = 1012, BoulderCard = 1013, NoCastCard = 1014, FreezeCard = 1015;
		static readonly string[] s_BlockNames = { "WoodBlock", "FireBlock", "PoisonBlock", "ConfuseBlock", "StoneBlock", "EggBlock", "ManaBlock", "BombBlock", "TrapBlock" };
		/// <summary>What a wood block may turn into (the upgrade card, a sprung trap).</summary>
		static readonly string[] s_UpgradeTypes = { "StoneBlock", "FireBlock", "PoisonBlock", "ConfuseBlock", "BombBlock" };
		static readonly Dictionary<string, GameObject> s_Made = new Dictionary<string, GameObject>();

		internal static bool IsMagic(int cardId) { return cardId == FireballCard || cardId == RowLaserCard || (cardId >= UpgradeCard && cardId <= FreezeCard); }

		/// <summary>Fills in what GameAssets registered: card prefabs and placement, the debug switches, the default persona.</summary>
		internal static void Register(GlobalConfig config)
		{
			// AI units and blocks are on in a build (the console's ai_units/ai_blocks toggle them).
			config.m_DebugParams.m_EnableAIUnits = true;
			config.m_DebugParams.m_EnableAIBlocks = true;

			var persona = config.m_DefaultAIPersona;
			persona.m_PersonaId = 8000;
			persona.m_PersonaName = "Default";
			persona.m_LanePlayChance = new[] { 50, 30, 20 };
			persona.m_MaxLiveUnits = 4;
			persona.m_UnitAggression = 0.5f;
			persona.m_ForcedDeckCards = new int[0];
			persona.m_HurtTaunts = new[] { 0, 1 };
			persona.m_ScoreTaunts = new[] { 2, 3 };

			for (int id = Identifiers.UnitCardId_Begin; id <= Identifiers.BlockCardId_End; id++)
			{
				var card = config.GetCardAssets(id);
				if (card == null) continue;
				bool magic = IsMagic(id);
				// Spells go anywhere but the upgrade and the boulder, which work on the caster's side (the upgrade only on a block).
				card.m_PlacementOptions = new UnitControl.UnitPlacementOptions
				{
					m_CanPlaceOnEnemySide = magic && id != UpgradeCard && id != BoulderCard,
					m_IgnoreUnitQueue = magic,
					m_CanPlaceOnCellWithoutBlock = id != UpgradeCard,
				};
				card.m_CanBeTargeted = !magic;
				card.m_HealthBarHeight = 1.2f;
				if (Identifiers.IsBlockCardId(id)) continue;
				switch (id)
				{
					case FireballCard: card.m_Prefab = Fireball(); card.m_AIScript = ScriptableObject.CreateInstance<AI_Fireball>(); break;
					case RowLaserCard: card.m_Prefab = RowLaser(); card.m_AIScript = ScriptableObject.CreateInstance<AI_RowLaser>(); break;
					case UpgradeCard: card.m_Prefab = UpgradeSpell(); card.m_AIScript = ScriptableObject.CreateInstance<AI_UpgradeBlock>(); break;
					case BoulderCard: card.m_Prefab = Boulder(); card.m_AIScript = ScriptableObject.CreateInstance<AI_Boulder>(); break;
					case NoCastCard: card.m_Prefab = NoCastZone(); card.m_AIScript = ScriptableObject.CreateInstance<AI_NoCastArea>(); break;
					case FreezeCard: card.m_Prefab = Frost(); break;
					default: card.m_Prefab = Trooper(id); break;
				}
			}
		}

		/// <summary>A prefab made once: a GameObject outside every scene, built by make.</summary>
		internal static GameObject Once(string name, Func<GameObject> make)
		{
			GameObject made;
			if (!s_Made.TryGetValue(name, out made)) s_Made[name] = made = EngineLoop.Prefab(make);
			return made;
		}

		static GameObject Make(string name, params Type[] components) { return new GameObject(name, components); }

		static GameObject Child(GameObject parent, string name, params Type[] components)
		{
			var go = Make(name, components);
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		static T Box<T>(GameObject go, float halfWidth, float halfDepth, float halfHeight) where T : FixedBoxCollider
		{
			var box = go.GetComponent<T>();
			box.m_HalfWidth = (Fix64)halfWidth;
			box.m_HalfDepth = (Fix64)halfDepth;
			box.m_HalfHeight = (Fix64)halfHeight;
			return box;
		}

		/// <summary>
		/// A unit card: it marches, fights with its attack and scores on the enemy wall. The archer shoots,
		/// the egg-layer sweeps the three lanes ahead and the jumper strikes on a timer (its model has no
		/// animator); the jumper, dodger, egg-layer and repairer have their ability as a custom state.
		/// </summary>
		static GameObject Trooper(int cardId)
		{
			return Once("Unit" + cardId, () =>
			{
				bool ranged = cardId == ArcherCard, sweeps = cardId == EggLayerCard, timed = cardId == JumperCard;
				var go = Make("Unit" + cardId, typeof(Unit), typeof(UnitBehaviour), typeof(FixedBoxCollider), timed ? typeof(AttackingSubBehaviourNoAnimator) : typeof(AttackingSubBehaviour),
					ranged ? typeof(AttackMethodProjectile) : sweeps ? typeof(AttackAreaDamage) : typeof(AttackMethodMelee), typeof(CardDetailsComponent));
				go.tag = "Unit";
				Box<FixedBoxCollider>(go, 0.3f, 0.3f, 0.5f);
				var behaviour = go.GetComponent<UnitBehaviour>();
				behaviour.m_ModelGameObject = timed ? Child(go, "Model") : Child(go, "Model", typeof(Animator));
				behaviour.m_CustomStates = Abilities(go, cardId);
				behaviour.m_AttackingBehaviour = go.GetComponent<AttackingSubBehaviour>();
				behaviour.m_AttackingBehaviour.m_AttackMethod = go.GetComponent<IUnitAttackMethod>();
				if (ranged) go.GetComponent<AttackMethodProjectile>().m_ProjectilePrefab = Arrow();
				if (sweeps) go.GetComponent<AttackAreaDamage>().m_WidthInCells = 3;
				return go;
			});
		}

		/// <summary>The custom states a unit card's prefab carries.</summary>
		static IUnitState[] Abilities(GameObject unit, int cardId)
		{
			switch (cardId)
			{
				case JumperCard:
					var jump = unit.AddComponent<UnitState_JumpBlocks>();
					jump.m_JumpHeightCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1.5f), new Keyframe(1f, 0f));
					return new IUnitState[] { jump };
				case DodgerCard: return new IUnitState[] { unit.AddComponent<UnitState_DodgeBlocks>() };
				case EggLayerCard: return new IUnitState[] { unit.AddComponent<UnitState_LayEgg>() };
				case RepairerCard: return new IUnitState[] { unit.AddComponent<UnitState_RepairBlock>() };
				default: return new IUnitState[0];
			}
		}

		/// <summary>What a ranged unit shoots: it flies down the lane and hits the first enemy unit or block.</summary>
		static GameObject Arrow()
		{
			return Once("Arrow", () =>
			{
				var go = Make("Arrow", typeof(FixedBoxCollider), typeof(FireballBehaviour));
				Box<FixedBoxCollider>(go, 0.1f, 0.2f, 0.2f);
				return go;
			});
		}

		/// <summary>The fireball card: launched from the caster's side, it lands on the cell and burns the 3x3 cells around it.</summary>
		static GameObject Fireball()
		{
			return Once("Fireball", () =>
			{
				var explosion = Make("FireballExplosion", typeof(Unit), typeof(CardDetailsComponent), typeof(DamageAreaOfEffect), typeof(AutoDestroy));
				var area = explosion.GetComponent<DamageAreaOfEffect>();
				area.m_WidthInCells = 3;
				area.m_DepthInCells = 3;
				area.m_DamageFriendlyBlocks = false;
				explosion.GetComponent<AutoDestroy>().m_LifeTimeSource = AutoDestroy.LifetimeSource.CardDuration_1;

				var go = Make("Fireball", typeof(Unit), typeof(PlayerLaunchedProjectile), typeof(CardDetailsComponent));
				var flight = go.GetComponent<PlayerLaunchedProjectile>();
				flight.m_SpawnOnLand = explosion;
				flight.m_Speed = (Fix64)12;
				flight.m_StartingPositionMarkers = new[] { new FixVector3(Fix64.Zero, (Fix64)6, (Fix64)(-9)), new FixVector3(Fix64.Zero, (Fix64)6, (Fix64)9) };
				return go;
			});
		}

		/// <summary>The row laser card: for its duration it burns every unit and block in the row it was cast on.</summary>
		static GameObject RowLaser()
		{
			return Once("RowLaser", () =>
			{
				var go = Make("RowLaser", typeof(Unit), typeof(RowLaserBehaviour), typeof(CardDetailsComponent));
				var hum = ScriptableObject.CreateInstance<SoundClip>();
				hum.m_audioClip = AudioClip.Create("RowLaser", 1f);
				hum.m_loop = true;
				go.GetComponent<RowLaserBehaviour>().m_Sound = hum;
				return go;
			});
		}

		/// <summary>The upgrade card: the block in the cell it is cast on becomes one of the upgrade types.</summary>
		static GameObject UpgradeSpell()
		{
			return Once("UpgradeBlock", () =>
			{
				var go = Make("UpgradeBlock", typeof(UpgradeBlock), typeof(CardDetailsComponent));
				go.GetComponent<UpgradeBlock>().m_UpgradeTypes = s_UpgradeTypes;
				return go;
			});
		}

		/// <summary>The boulder card: it rolls up the lane it is cast in and hits each enemy unit and block it meets once.</summary>
		static GameObject Boulder()
		{
			return Once("Boulder", () =>
			{
				var go = Make("Boulder", typeof(Unit), typeof(UnitBehaviour), typeof(FixedBoxCollider), typeof(DamageOnContact), typeof(CardDetailsComponent));
				Box<FixedBoxCollider>(go, 0.4f, 0.4f, 0.5f);
				go.GetComponent<Unit>().m_WantHealthbar = false;
				var behaviour = go.GetComponent<UnitBehaviour>();
				behaviour.m_ModelGameObject = Child(go, "Model");
				behaviour.m_CustomStates = new IUnitState[0];
				return go;
			});
		}

		/// <summary>The no-cast card: for 10 s nothing can be placed in the 3x3 cells around the cell it is cast on.</summary>
		static GameObject NoCastZone()
		{
			return Once("NoCastZone", () =>
			{
				var cell = Make("NoCastCell", typeof(DisableCastInCell), typeof(AutoDestroy));
				cell.GetComponent<AutoDestroy>().m_Lifetime = 10f;
				var go = Make("NoCastZone", typeof(GridSpawner), typeof(CardDetailsComponent));
				var spawner = go.GetComponent<GridSpawner>();
				spawner.m_Prefab = cell;
				spawner.m_WidthInCells = 3;
				spawner.m_DepthInCells = 3;
				return go;
			});
		}

		/// <summary>The freeze card: frost on the cell that freezes the first unit in it (for the card's second duration), or melts after the first.</summary>
		static GameObject Frost()
		{
			return Once("Frost", () =>
			{
				var go = Make("Frost", typeof(FreezeUnit), typeof(FixedBoxCollider), typeof(CardDetailsComponent), typeof(AutoDestroy));
				Box<FixedBoxCollider>(go, 0.45f, 0.45f, 0.5f);
				go.GetComponent<AutoDestroy>().m_LifeTimeSource = AutoDestroy.LifetimeSource.CardDuration_1;
				return go;
			});
		}

		/// <summary>
		/// What a special block leaves where it is destroyed, the block's card (attack, first duration) handed on to it:
		/// burning ground (fire damage per second to the units in it and a block placed there), a poison cloud on the
		/// 3x3 cells around (poison damage once to each enemy unit and block it touches, units in it at half speed),
		/// a confusing patch (a unit walking in changes sides), a blast (two cells along its row and lane each way hit once) and a trap
		/// (the first unit on it turns the cells around into upgraded blocks).
		/// </summary>
		static GameObject Residue(string blockName)
		{
			switch (blockName)
			{
				case "FireBlock": return Once("FireResidue", () => Lasting(Make("FireResidue", typeof(AreaDamagePerSecond)), r => r.GetComponent<AreaDamagePerSecond>().m_DamageType = DamageUtils.Type.Fire));
				case "PoisonBlock":
					return Once("PoisonCloud", () => Lasting(Make("PoisonCloud", typeof(DamageOnContact), typeof(AreaUnitSpeedModifier)), r =>
					{
						r.GetComponent<DamageOnContact>().m_DamageType = DamageUtils.Type.Poison;
						r.GetComponent<AreaUnitSpeedModifier>().m_SpeedModifier = Fix64.One / (Fix64)2;
					}));
				case "ConfuseBlock": return Once("ConfuseResidue", () => Lasting(Make("ConfuseResidue", typeof(ConfuseOnContact)), r => { }));
				case "BombBlock":
					return Once("BombBlast", () => Lasting(Make("BombBlast", typeof(DamageAreaOfEffect)), r =>
					{
						var blast = r.GetComponent<DamageAreaOfEffect>();
						blast.m_Shape = DamageAreaOfEffect.Shape.Cross;
						blast.m_WidthInCells = 5;
						blast.m_DepthInCells = 5;
						r.GetComponent<AutoDestroy>().m_LifeTimeSource = AutoDestroy.LifetimeSource.Explicit;
						r.GetComponent<AutoDestroy>().m_Lifetime = 0.5f;
					}));
				case "TrapBlock":
					return Once("Trap", () =>
					{
						var go = Make("Trap", typeof(FixedTransform), typeof(TrapBlockBehaviour));
						go.GetComponent<TrapBlockBehaviour>().m_UpgradeTypes = s_UpgradeTypes;
						return go;
					});
				default: return null;
			}
		}

		/// <summary>A residue lying in its cell for the card's first duration, then set up by setUp.</summary>
		static GameObject Lasting(GameObject go, Action<GameObject> setUp)
		{
			go.AddComponent<FixedBoxCollider>();
			go.AddComponent<CardDetailsComponent>();
			go.AddComponent<AutoDestroy>().m_LifeTimeSource = AutoDestroy.LifetimeSource.CardDuration_1;
			Box<FixedBoxCollider>(go, 0.45f, 0.45f, 0.1f);
			setUp(go);
			return go;
		}

		internal static GameObject Player { get { return Once("Player", () => Make("Player", typeof(Player))); } }

		/// <summary>A board cell: its collider on the "Cell" layer is what placement looks down on.</summary>
		internal static GameObject Cell
		{
			get
			{
				return Once("Cell", () =>
				{
					var go = Make("Cell", typeof(BoardCell), typeof(BoxCollider));
					go.layer = LayerMask.NameToLayer("Cell");
					var box = go.GetComponent<BoxCollider>();
					box.size = new Vector3(1f, 0.1f, 1f);
					box.center = new Vector3(0f, -0.05f, 0f);
					return go;
				});
			}
		}

		/// <summary>The block every formation cell spawns; BlockControl adds the block type's visuals.</summary>
		internal static GameObject Block
		{
			get
			{
				return Once("Block", () =>
				{
					var go = Make("Block", typeof(Block), typeof(FixedBoxCollider), typeof(BoxCollider));
					go.tag = "Block";
					Box<FixedBoxCollider>(go, 0.45f, 0.45f, 0.5f);
					go.GetComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0f);
					return go;
				});
			}
		}

		/// <summary>The block types in card order (type = card id - 1500), each with its visuals and placement marker.</summary>
		internal static List<BlockControl.BlockData> BlockTypes()
		{
			return s_BlockNames.Select(name =>
			{
				var visual = Marker(name);
				return new BlockControl.BlockData
				{
					m_BlockName = name,
					m_Prefab = visual,
					m_Prefab75 = visual,
					m_Prefab50 = visual,
					m_Prefab25 = visual,
					m_PlacementPrefab = Marker(name + "Placement"),
					m_AIDefenceFactor = name == "StoneBlock" ? 0.8f : 0.5f,
					m_DeathResidual = Residue(name),
					m_DeathResidualRadius = name == "PoisonBlock" ? 1 : 0,
				};
			}).ToList();
		}

		/// <summary>A prefab that only marks a place (an effect, a visual, a preview): a named GameObject.</summary>
		internal static GameObject Marker(string name) { return Once(name, () => Make(name)); }

		/// <summary>The marker left where the player placed something until the simulation spawns it.</summary>
		internal static GameObject DeployMarker
		{
			get
			{
				return Once("UnitDeployMarker", () =>
				{
					var go = Make("UnitDeployMarker", typeof(UnitDeployMarker));
					var marker = go.GetComponent<UnitDeployMarker>();
					marker.m_ClockObject = Child(go, "Clock");
					marker.m_HandTransform = (RectTransform)Child(marker.m_ClockObject, "Hand", typeof(RectTransform)).transform;
					return go;
				});
			}
		}

		/// <summary>The bar over a unit: its health and card level.</summary>
		internal static GameObject HealthBar
		{
			get
			{
				return Once("HealthBar", () =>
				{
					var go = Make("HealthBar", typeof(RectTransform), typeof(UnitHealthBar));
					var bar = go.GetComponent<UnitHealthBar>();
					bar.m_HealthBarRoot = Child(go, "Health", typeof(RectTransform), typeof(Image));
					bar.m_BarImage = bar.m_HealthBarRoot.GetComponent<Image>();
					bar.m_Bar = Child(bar.m_HealthBarRoot, "Fill", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
					bar.m_NumberRoot = Child(go, "Level", typeof(RectTransform), typeof(Image));
					bar.m_NumberBackingImage = bar.m_NumberRoot.GetComponent<Image>();
					bar.m_CardLevelText = Child(bar.m_NumberRoot, "Text", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
					return go;
				});
			}
		}

		/// <summary>A floating message over the board (not enough mana, can't place here, wall damage).</summary>
		internal static T Indicator<T>(string name, string text) where T : GenericIndicatorBehaviour
		{
			return Once(name, () =>
			{
				var go = Make(name, typeof(T), typeof(TextMeshPro));
				go.GetComponent<TextMeshPro>().text = text;
				return go;
			}).GetComponent<T>();
		}

		/// <summary>The floating "card name, -cost" shown where a card was played.</summary>
		internal static SpendManaIndicatorBehaviour SpendMana
		{
			get
			{
				return Once("SpendMana", () =>
				{
					var go = Make("SpendMana", typeof(SpendManaIndicatorBehaviour));
					var spend = go.GetComponent<SpendManaIndicatorBehaviour>();
					spend.m_NameTextObj = Child(go, "Name", typeof(TextMeshPro)).GetComponent<TextMeshPro>();
					spend.m_CostTextObj = Child(go, "Cost", typeof(TextMeshPro)).GetComponent<TextMeshPro>();
					return go;
				}).GetComponent<SpendManaIndicatorBehaviour>();
			}
		}

		/// <summary>One page of the arena select list: the arena's name, entry cost, reward and lock.</summary>
		internal static GameObject ArenaInfo
		{
			get
			{
				return Once("ArenaInfo", () =>
				{
					var go = Make("ArenaInfo", typeof(RectTransform), typeof(ArenaInfo));
					var info = go.GetComponent<ArenaInfo>();
					info.m_CardPrefab = Make("Card", typeof(RectTransform));
					info.m_UnlockItemsRoot = Child(go, "Unlocks", typeof(RectTransform));
					info.m_TitleText = Child(go, "Title", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
					info.m_EntryCostText = Child(go, "EntryCost", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
					info.m_RewardAmountText = Child(go, "Reward", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
					info.m_LockedGameObject = Child(go, "Locked", typeof(RectTransform), typeof(TextMeshProUGUI));
					info.m_LockedGameObject.GetComponent<TextMeshProUGUI>().text = "Locked";
					return go;
				});
			}
		}
	}
}
