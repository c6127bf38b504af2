/*
 * Shows a unit's non-main characters in icon slots. Initialize maps the children Character1 to
 * Character5 that carry a CharacterIconController to their slot IDs. Setup gives each mapped slot
 * its character, or null, which shows the empty frame.
 */
using UnityEngine;
using System.Collections.Generic;
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.WarField.Controller.UnitDetail {
	public class SubCharacterController : GameBehaviour {
		private static byte maxSlotID = 5;
		
		[SerializeField]
		private Dictionary<byte, CharacterIconController> subCharacterIconControllerBySlotID;
		
		public void Initialize (WarFieldController warFieldController, bool enableDefeatedIndication, bool enableEmptyLabel) {
			subCharacterIconControllerBySlotID = new Dictionary<byte, CharacterIconController>();
			// Slots whose child or icon component is missing are left out of the map, and Setup
			// skips them too.
			for (byte slotID = 1; slotID <= maxSlotID; slotID++) {
				Transform t = base.transform.FindChild(string.Format("Character{0}", slotID.ToString()));
				if (t == null) {
					continue;
				}
				
				CharacterIconController iconController = t.GetComponent<CharacterIconController>();
				if (iconController == null) {
					continue;
				}
				
				iconController.Initialize(warFieldController, enableDefeatedIndication, enableEmptyLabel);
				
				subCharacterIconControllerBySlotID.Add(slotID, iconController);
			}
		}
		
		public void Setup (IUnit unit) {
			ICharacter mainCharacter = unit.MainCharacter;
			Dictionary<byte, ICharacter> subCharacterBySlotID = new Dictionary<byte, ICharacter>();
			
			// The main character is excluded. Two other characters with the same SlotID make Add
			// throw, and a SlotID above 5 is never shown.
			unit.Characters.ForEach(delegate(ICharacter character) {
				if (character != mainCharacter) {
					subCharacterBySlotID.Add(character.SlotID, character);
				}
			});
			
			for (byte slotID = 1; slotID <= maxSlotID; slotID++) {
				if (!subCharacterIconControllerBySlotID.ContainsKey(slotID)) {
					continue;
				}
				
				CharacterIconController iconController = subCharacterIconControllerBySlotID[slotID];
				
				if (subCharacterBySlotID.ContainsKey(slotID)) {
					iconController.Setup( subCharacterBySlotID[slotID] );
				} else {
					iconController.Setup(null);
				}
			}
		}
	}
}
