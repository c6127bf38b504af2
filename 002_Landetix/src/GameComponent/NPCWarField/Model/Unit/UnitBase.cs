using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.NPCWarField.Model.Command;
using Landetix.GameComponent.NPCWarField.Model.Unit.MoveTactic;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;

namespace Landetix.GameComponent.NPCWarField.Model.Unit
{
	/// <summary>
	/// A unit of the NPC war field: its characters, the area it stands on and the one it came from,
	/// and its moves in the current unit action. A unit is alive while any character has life left,
	/// and it may move while alive, on an area, and below its move count; its moves come back when
	/// its own unit action ends.
	/// </summary>
	public abstract class UnitBase : ModelBase, IUnit
	{
		protected IWarField warField;
		protected IPlayer player;
		protected IDeck deck;
		protected List<ICharacter> characters = new List<ICharacter>();
		protected IMoveTactic moveTactic;

		public List<ICharacter> Characters { get { return new List<ICharacter>(characters); } }
		public virtual bool IsMainUnit { get { return false; } }
		public ICharacter MainCharacter { get; protected set; }
		public string Name { get { return MainCharacter == null ? string.Empty : MainCharacter.Name; } }
		public byte UnitID { get; protected set; }
		public uint Side { get { return player == null ? 0u : player.Side; } }
		public IArea CurrentArea { get; protected set; }
		public IArea LastArea { get; protected set; }
		public uint MoveCount { get; protected set; }
		public uint MaxMoveCount { get; protected set; }
		public virtual List<AbnormalStateID> AbnormalStateAttacks { get { return new List<AbnormalStateID>(); } }
		public IMoveTactic MoveTactic { get { return moveTactic; } }

		public void Initialize()
		{
			characters = new List<ICharacter>();
			MoveCount = 0;
			MaxMoveCount = 1;
		}

		public virtual void PostInitialize(IWarField warField, IPlayer player, IDeck deck)
		{
			this.warField = warField;
			this.player = player;
			this.deck = deck;
		}

		public virtual IEnumerator ProcessMainOfUnitAction()
		{
			yield break;
		}

		public virtual IEnumerator ProcessEndingOfUnitAction(IUnit currentUnit)
		{
			if (currentUnit == this)
			{
				MoveCount = 0;
			}
			yield break;
		}

		/// <summary>
		/// Hands a command about this unit to the war field and waits until it has run.
		/// </summary>
		protected IEnumerator Dispatch(CommandType commandType)
		{
			bool completed = false;
			warField.CommandDispatcher.Dispatch(commandType, this, () => completed = true);
			while (!completed)
			{
				yield return null;
			}
		}

		public void AddMaxMoveCount(uint count)
		{
			MaxMoveCount += count;
		}

		public void ChangeMaxMoveCount(uint count)
		{
			MaxMoveCount = count;
		}

		public void ChangeMoveTactic(IMoveTactic moveTactic)
		{
			this.moveTactic = moveTactic;
		}

		public uint TotalMaxLife()
		{
			uint total = 0;
			characters.ForEach(character => total += character.EffectiveLife);
			return total;
		}

		public uint TotalRemainingLife()
		{
			uint total = 0;
			characters.ForEach(character => total += character.CurrentLife);
			return total;
		}

		public uint LastTotalRemainingLife()
		{
			uint total = 0;
			characters.ForEach(character => total += character.LastLife);
			return total;
		}

		public bool IsAlive()
		{
			return characters.Exists(character => character.CurrentLife > 0);
		}

		/// <summary>
		/// The user's units, and the units standing on or next to an area where a living unit of
		/// another side stands, are shown on the map; the others only as a marker.
		/// </summary>
		public bool IsNextAreasUnit()
		{
			if (Side == WarFieldSide.User)
			{
				return true;
			}
			if (CurrentArea == null)
			{
				return false;
			}
			List<IArea> areas = new List<IArea>(CurrentArea.ConnectedAreas);
			areas.Add(CurrentArea);
			return areas.Exists(area => area.GetUnitsAlive().Exists(unit => unit.Side != Side));
		}

		/// <summary>
		/// Each living character gets the rate of its own maximum life back: at 0.3 a character of
		/// 1000 recovers 300. Fallen characters stay down.
		/// </summary>
		public uint RecoverLife(float rate)
		{
			int total = 0;
			characters.ForEach(character =>
			{
				if (character.CurrentLife > 0)
				{
					total += character.RecoverLife(Mathf.CeilToInt(character.EffectiveLife * rate));
				}
			});
			return (uint)total;
		}

		/// <summary>
		/// Brings back every fallen character at full life, with an empty skill gauge unless
		/// isSklGaugeReset is false; with resetMoveCount the unit may move again. The war field shows
		/// the recovery, except when the unit is only being set up again (isPostInitialize), as the
		/// defeated units of an area are after a battle.
		/// </summary>
		public IEnumerator RecoverEmptyLife(bool resetMoveCount, bool isSklGaugeReset = true, bool isPostInitialize = false)
		{
			characters.ForEach(character =>
			{
				if (character.CurrentLife == 0)
				{
					character.RecoverLifeFully();
					if (isSklGaugeReset)
					{
						character.SetCurrentBtlSklGauge(0);
					}
				}
			});
			if (resetMoveCount)
			{
				MoveCount = 0;
			}
			if (isPostInitialize)
			{
				yield break;
			}
			IEnumerator dispatch = Dispatch(CommandType.RecoverEmptyLife);
			while (dispatch.MoveNext())
			{
				yield return null;
			}
		}

		public IEnumerator RecoverEmptyLife(System.Action callback)
		{
			IEnumerator routine = RecoverEmptyLife(true);
			while (routine.MoveNext())
			{
				yield return null;
			}
			if (callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// The areas the unit may go to now: its own area (to stay) and the connected ones.
		/// </summary>
		public List<IArea> GetCurrentSelectableAreas()
		{
			List<IArea> areas = new List<IArea>();
			if (!CanMove())
			{
				return areas;
			}
			areas.Add(CurrentArea);
			CurrentArea.ConnectedAreas.ForEach(area =>
			{
				if (!areas.Contains(area))
				{
					areas.Add(area);
				}
			});
			return areas;
		}

		public bool CanMove()
		{
			return CurrentArea != null && IsAlive() && MoveCount < MaxMoveCount;
		}

		/// <summary>
		/// Spends one move on a selectable area; the areas' unit lists are changed by the area that
		/// was selected.
		/// </summary>
		public bool MoveTo(IArea area)
		{
			if (!GetCurrentSelectableAreas().Contains(area))
			{
				return false;
			}
			LastArea = CurrentArea;
			CurrentArea = area;
			MoveCount++;
			return true;
		}

		/// <summary>
		/// Goes without rules or cost to the given area, leaving the one it stood on.
		/// </summary>
		public bool ForceMoveTo(IArea area)
		{
			if (area == null || area == CurrentArea)
			{
				return false;
			}
			if (CurrentArea != null)
			{
				CurrentArea.RemoveUnit(this);
			}
			area.AddUnit(this);
			LastArea = CurrentArea;
			CurrentArea = area;
			return true;
		}

		/// <summary>
		/// Walks back to the area the unit came from, without spending a move.
		/// </summary>
		public bool MoveBack()
		{
			if (LastArea == null || CurrentArea == null || LastArea == CurrentArea)
			{
				return false;
			}
			IArea backArea = LastArea;
			CurrentArea.RemoveUnit(this);
			backArea.AddUnit(this);
			LastArea = CurrentArea;
			CurrentArea = backArea;
			warField.SetMovingUnit(this);
			return true;
		}

		/// <summary>
		/// A unit that is off the field comes back on an area its side holds.
		/// </summary>
		public List<IArea> GetRespawnTargetAreas()
		{
			return warField.Areas.FindAll(area => area.CurrentOwnerSide == Side);
		}

		public void SelectRespawnArea(IArea area)
		{
			area.AddUnit(this);
			CurrentArea = area;
			LastArea = area;
		}

		/// <summary>
		/// The area the unit stands on heals it, by the rate that area gives this unit.
		/// </summary>
		public IEnumerator ApplyAreaEffect()
		{
			float rate = CurrentArea == null ? 0.0f : CurrentArea.GetLifeRecoveryRate(this);
			if (rate <= 0.0f)
			{
				yield break;
			}
			RecoverLife(rate);
			IEnumerator dispatch = Dispatch(CommandType.RecoverLife);
			while (dispatch.MoveNext())
			{
				yield return null;
			}
		}

		/// <summary>
		/// Shows the arrival when the unit has come from another area, then takes the area for the
		/// unit's player when another side held it.
		/// </summary>
		public IEnumerator OccupyCurrentArea(IUnit defeatedUnit)
		{
			if (CurrentArea == null || !IsAlive())
			{
				yield break;
			}
			IEnumerator arrive = Dispatch(CommandType.ArriveArea);
			while (arrive.MoveNext())
			{
				yield return null;
			}
			if (CurrentArea.ChangeOwnerPlayer(player))
			{
				IEnumerator occupy = Dispatch(CommandType.OccupyArea);
				while (occupy.MoveNext())
				{
					yield return null;
				}
			}
		}

		/// <summary>
		/// The basic effects of every character's type work on the whole unit.
		/// </summary>
		public void UpdateCharacterTypeEffects()
		{
			IList<ICharacterTypeEffect> effects = new List<ICharacterTypeEffect>();
			CharacterTypeBuilder builder = new CharacterTypeBuilder();
			characters.ForEach(character =>
			{
				if (character.CurrentCharacterTypeID == 0)
				{
					return;
				}
				foreach (ICharacterTypeEffect effect in builder.BuildByID(character.CurrentCharacterTypeID).BasicEffects)
				{
					effects.Add(effect);
				}
			});
			characters.ForEach(character =>
			{
				((Character.CharacterBase)character).CharacterTypeEffectApplicationModel.CharacterTypeEffects = effects;
			});
		}

		public string ToStatusString()
		{
			return string.Format("Unit:{0}-{1} {2} Area:{3} Life:{4}/{5} Move:{6}/{7}", Side, UnitID, Name,
				CurrentArea == null ? 0 : CurrentArea.ID, TotalRemainingLife(), TotalMaxLife(), MoveCount, MaxMoveCount);
		}

		public virtual void LoadSaveData(Dictionary<string, object> saveData)
		{
			CurrentArea = AreaOf(saveData, "CurrentAreaID");
			LastArea = AreaOf(saveData, "LastAreaID");
			MoveCount = uint.Parse(saveData["MoveCount"].ToString());
			MaxMoveCount = uint.Parse(saveData["MaxMoveCount"].ToString());
			Dictionary<string, object> characterMap = saveData["Characters"] as Dictionary<string, object>;
			characters.ForEach(character =>
			{
				string key = character.SlotID.ToString();
				if (characterMap.ContainsKey(key))
				{
					character.LoadSaveData(characterMap[key] as Dictionary<string, object>);
				}
			});
		}

		private IArea AreaOf(Dictionary<string, object> saveData, string key)
		{
			return saveData.ContainsKey(key) ? warField.NPCAreas.GetAreaByID(uint.Parse(saveData[key].ToString())) : null;
		}

		public virtual Dictionary<string, object> ToSaveData()
		{
			Dictionary<string, object> saveData = new Dictionary<string, object>();
			if (CurrentArea != null)
			{
				saveData["CurrentAreaID"] = CurrentArea.ID;
			}
			if (LastArea != null)
			{
				saveData["LastAreaID"] = LastArea.ID;
			}
			saveData["MoveCount"] = MoveCount;
			saveData["MaxMoveCount"] = MaxMoveCount;
			Dictionary<string, object> characterMap = new Dictionary<string, object>();
			characters.ForEach(character => characterMap[character.SlotID.ToString()] = character.ToSaveData());
			saveData["Characters"] = characterMap;
			return saveData;
		}
	}
}
