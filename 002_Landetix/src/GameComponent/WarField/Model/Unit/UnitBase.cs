using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.WarField.Model.Chain;
using Landetix.GameComponent.WarField.Model.Command;
using Landetix.GameComponent.WarField.Model.Skill.Effect;
using Landetix.GameComponent.WarField.Model.Unit.MoveTactic;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;

namespace Landetix.GameComponent.WarField.Model.Unit
{
	/// <summary>
	/// A unit on the war field: its characters, the area it stands on and the one it came from, its
	/// moves this turn, and the skill effects laid on it. A unit is alive while any character has
	/// life left, and it may move while alive, on an area, and below its move count.
	/// </summary>
	public abstract class UnitBase : ModelBase, IUnit
	{
		protected IWarField warField;
		protected IPlayer player;
		protected IDeck deck;
		protected List<ICharacter> characters = new List<ICharacter>();
		protected IMoveTactic moveTactic;
		protected List<ISkillEffect> skillEffects = new List<ISkillEffect>();

		public List<ICharacter> Characters { get { return new List<ICharacter>(characters); } }
		public virtual bool IsRare { get { return false; } }
		public virtual bool IsMainUnit { get { return false; } }
		public ICharacter MainCharacter { get; protected set; }
		public string Name { get { return MainCharacter == null ? string.Empty : MainCharacter.Name; } }
		public byte UnitID { get; protected set; }
		public uint Side { get { return player.Side; } }
		public IArea CurrentArea { get; protected set; }
		public IArea LastArea { get; protected set; }
		public uint MoveCount { get; protected set; }
		public uint MaxMoveCount { get; protected set; }
		public virtual List<AbnormalStateID> AbnormalStateAttacks { get { return new List<AbnormalStateID>(); } }
		public IMoveTactic MoveTactic { get { return moveTactic; } }
		public List<ISkillEffect> SkillEffects { get { return new List<ISkillEffect>(skillEffects); } }
		public List<ISkillEffect> ExpiredSkillEffects { get; private set; }

		public void Initialize()
		{
			characters = new List<ICharacter>();
			skillEffects = new List<ISkillEffect>();
			ExpiredSkillEffects = new List<ISkillEffect>();
			MoveCount = 0;
			MaxMoveCount = 1;
		}

		public virtual void PostInitialize(IWarField warField, IPlayer player, IDeck deck, WarFieldChainData chainData)
		{
			this.warField = warField;
			this.player = player;
			this.deck = deck;
		}

		public virtual IEnumerator ProcessEndingOfRound()
		{
			return ProcessSkillEffects(effect => effect.ProcessEndingOfRound(this));
		}

		/// <summary>
		/// A new turn gives the unit its moves back.
		/// </summary>
		public virtual IEnumerator ProcessBeginningOfTurn()
		{
			MoveCount = 0;
			return ProcessSkillEffects(effect => effect.ProcessBeginningOfTurn(this));
		}

		public virtual IEnumerator ProcessEndingOfTurn()
		{
			return ProcessSkillEffects(effect => effect.ProcessEndingOfTurn(this));
		}

		public virtual IEnumerator ProcessMainOfUnitAction()
		{
			yield break;
		}

		public virtual IEnumerator ProcessEndingOfUnitAction(IUnit currentUnit)
		{
			yield break;
		}

		public virtual IEnumerator MovingUnitStopped(bool isCurrentMovingUnitMovingBack)
		{
			yield break;
		}

		/// <summary>
		/// Runs one step of every effect on the unit; the effects that complete leave the unit, and
		/// the war field shows their expiry.
		/// </summary>
		private IEnumerator ProcessSkillEffects(System.Func<ISkillEffect, IEnumerator> step)
		{
			foreach (ISkillEffect skillEffect in SkillEffects)
			{
				IEnumerator routine = step(skillEffect);
				while (routine.MoveNext())
				{
					yield return null;
				}
			}
			ExpiredSkillEffects = skillEffects.FindAll(effect => effect.IsCompleted);
			if (ExpiredSkillEffects.Count == 0)
			{
				yield break;
			}
			skillEffects.RemoveAll(effect => effect.IsCompleted);
			IEnumerator dispatch = Dispatch(CommandType.SkillEffectExpired);
			while (dispatch.MoveNext())
			{
				yield return null;
			}
			ExpiredSkillEffects = new List<ISkillEffect>();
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

		public bool IsAnyKilled()
		{
			return characters.Exists(character => character.CurrentLife == 0);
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

		public IEnumerator RecoverLifeRoutine(float lifeRecoveryRate)
		{
			RecoverLife(lifeRecoveryRate);
			return Dispatch(CommandType.RecoverLife);
		}

		/// <summary>
		/// Brings back every fallen character at full life; with resetMoveCount the unit may act
		/// again this turn.
		/// </summary>
		public IEnumerator RecoverEmptyLife(bool resetMoveCount)
		{
			characters.ForEach(character => character.RecoverEmptyLife());
			if (resetMoveCount)
			{
				MoveCount = 0;
			}
			return Dispatch(CommandType.RecoverEmptyLife);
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
		/// Spends one move; the area lists are changed by the area that was selected.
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
		/// Goes back to the area the unit came from, without spending a move.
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
			CurrentArea = backArea;
			warField.SetMovingUnit(this, true);
			return true;
		}

		/// <summary>
		/// A unit that is off the field comes back on an area its side holds.
		/// </summary>
		public List<IArea> GetRespawnTargetAreas()
		{
			return warField.Areas.FindAll(area => area.CurrentOwnerSide == player.MasterPlayer.Side);
		}

		public void SelectRespawnArea(IArea area)
		{
			area.AddUnit(this);
			CurrentArea = area;
			LastArea = area;
		}

		public void AddSkillEffect(ISkillEffect skillEffect)
		{
			if (!skillEffects.Contains(skillEffect))
			{
				skillEffects.Add(skillEffect);
			}
		}

		public void RemoveSkillEffect(ISkillEffect skillEffect)
		{
			skillEffects.Remove(skillEffect);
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
			IEnumerator routine = RecoverLifeRoutine(rate);
			while (routine.MoveNext())
			{
				yield return null;
			}
		}

		/// <summary>
		/// Takes the area for the unit's side when another side held it. A unit that has just come
		/// in is shown arriving first, and settles there afterwards (special areas).
		/// </summary>
		public IEnumerator OccupyCurrentArea(IUnit defeatedUnit, bool isArriving)
		{
			if (CurrentArea == null || !IsAlive())
			{
				yield break;
			}
			List<IEnumerator> routines = new List<IEnumerator>();
			if (isArriving)
			{
				routines.Add(Dispatch(CommandType.ArriveArea));
			}
			if (CurrentArea.ChangeOwnerPlayer(player.MasterPlayer))
			{
				routines.Add(Dispatch(CommandType.OccupyArea));
			}
			if (isArriving)
			{
				routines.Add(CurrentArea.AfterSettled(this));
			}
			foreach (IEnumerator routine in routines)
			{
				while (routine.MoveNext())
				{
					yield return null;
				}
			}
		}

		public virtual ICharacter AddHelperCharacter(byte slotID)
		{
			return null;
		}

		/// <summary>
		/// The basic effects of every character's type work on the whole unit; with isCheckAlive
		/// only living characters give theirs.
		/// </summary>
		public void UpdateCharacterTypeEffects(bool isCheckAlive)
		{
			IList<ICharacterTypeEffect> effects = new List<ICharacterTypeEffect>();
			CharacterTypeBuilder builder = new CharacterTypeBuilder();
			characters.ForEach(character =>
			{
				if (character.CurrentCharacterTypeID == 0 || (isCheckAlive && character.CurrentLife == 0))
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
			Dictionary<string, object> characterMap = saveData["CharacterMap"] as Dictionary<string, object>;
			characters.ForEach(character =>
			{
				string key = character.SlotID.ToString();
				if (characterMap.ContainsKey(key))
				{
					character.LoadSaveData(characterMap[key] as Dictionary<string, object>);
				}
			});
			skillEffects = new List<ISkillEffect>();
			(saveData["SkillEffectIDs"] as List<object>).ForEach(idObj =>
			{
				uint id = uint.Parse(idObj.ToString());
				foreach (IPlayer eachPlayer in warField.Players)
				{
					ISkillEffect skillEffect = eachPlayer.GetActiveSkillEffectByID(id);
					if (skillEffect != null)
					{
						skillEffects.Add(skillEffect);
						break;
					}
				}
			});
		}

		private IArea AreaOf(Dictionary<string, object> saveData, string key)
		{
			return saveData.ContainsKey(key) ? warField.GetAreaByID(uint.Parse(saveData[key].ToString())) : null;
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
			saveData["CharacterMap"] = characterMap;
			saveData["SkillEffectIDs"] = skillEffects.ConvertAll(effect => (object)effect.ID);
			return saveData;
		}
	}
}
