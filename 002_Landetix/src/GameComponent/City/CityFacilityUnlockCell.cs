/*
 * Fills one row of the facility unlock list from a CityFacilityUnlockModel. Awake saves the count
 * label's authored text as a format string, so Initialize must run after Awake. Initialize then
 * writes the castle level, icon, name and description, and either fills and shows the build count
 * or hides both count labels.
 */
using UnityEngine;
using Landetix.Model.City;
using Landetix.GameComponent.Common;


namespace Landetix.GameComponent.City
{
	public class CityFacilityUnlockCell : GameBehaviour
	{
        [SerializeField]
        FacilityIcon facilityIcon;

        [SerializeField]
        UILabel levelLabel;

		[SerializeField]
        UILabel nameLabel;

        [SerializeField]
        UILabel descriptionLabel;

		[SerializeField]
		UILabel countDescriptionLabel;

		[SerializeField]
		UILabel countValueLabel;

		string countFormat;

		public void Initialize(CityFacilityUnlockModel model)
		{
			levelLabel.text = CityUITools.NumericStringHalfToFull(model.CastleLevel.ToString());
			facilityIcon.SetFacility(model.FacilityID, 1);
			nameLabel.text = model.Name;
			descriptionLabel.text = model.Description;

			// 先に建設する建物は構築数を表示しない
			if(!model.IsFirstFacility)
			{
				countValueLabel.text = string.Format(countFormat, model.BuildCount, model.BuildMaxCount);
				countDescriptionLabel.gameObject.SetActive(true);
				countValueLabel.gameObject.SetActive(true);
			}
			else
			{
				countDescriptionLabel.gameObject.SetActive(false);
				countValueLabel.gameObject.SetActive(false);
			}
		}


		void Awake()
		{
			// The format is read before Initialize overwrites the label, so calling Initialize
			// again on the same cell still formats with the original text.
			countFormat = countValueLabel.text;
		}
	}
} // namespace
