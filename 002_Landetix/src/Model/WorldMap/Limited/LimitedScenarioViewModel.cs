/*
 * Wraps a ScenarioModel for a limited-time scenario list entry and fixes the clock value used for
 * every time check when it is built. The entrance resource chosen at construction decides which
 * banner texture and label text are shown: stamina entries show the model's own banner and label,
 * and other entries show fixed ones. The remaining-time and next-opening strings work out a
 * TimeSpan from the model against that stored time and choose a day, hour or minute text.
 * Selection is plain state that callers toggle through SetToBeSelected and SetToBeDeselected.
 */
using System;

using Landetix.Model.Scenario;

using Landetix.Model.WarField;
using Landetix.GameComponent.City;
using TeldaRel.Localize;

namespace Landetix.Model.WorldMap.Limited
{
    public class LimitedScenarioViewModel
    {
        ScenarioModel model;

        bool isSelected;

        /// <summary>
        /// Unix time given at construction. It is never refreshed, so the time limit check and both
        /// countdown strings stay as they were when this object was made until a new view model is
        /// built.
        /// </summary>
        long currentTime;

        WarFieldEntranceResource warFieldEntranceResource;

        /// <summary>
        /// Defaults to not selected and a stamina entrance, so the model's own banner and label
        /// text are used.
        /// </summary>
        public LimitedScenarioViewModel(ScenarioModel model, long unixTime)
        {
            this.model = model;
            this.currentTime = unixTime;
            this.isSelected = false;
            this.warFieldEntranceResource = WarFieldEntranceResource.Stamina;
        }

        public LimitedScenarioViewModel(ScenarioModel model, long unixTime, bool isSelected, WarFieldEntranceResource warFieldEntranceResource)
        {
            this.model = model;
            this.currentTime = unixTime;
            this.isSelected = isSelected;
            this.warFieldEntranceResource = warFieldEntranceResource;
        }

        public ScenarioModel Model
        {
            get
            {
                return model;
            }
        }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
        }

        public string Title
        {
            get
            {
                return model.Title;
            }
        }

        public string SubTitle
        {
            get
            {
                return model.Year;
            }
        }

        /// <summary>
        /// Only a stamina entrance uses the model's banner; every other entrance resource returns
        /// the fixed value 9u, even when the model has no banner of its own.
        /// </summary>
        public uint? BannerSubTextureID
        {
            get
            {
                if (warFieldEntranceResource == WarFieldEntranceResource.Stamina)
                {
                    return model.BannerSubTextureID;
                }
                else
                {
                    return 9u;
                }
            }
        }

        /// <summary>
        /// Depends only on the model's LabelType and not on the entrance resource. A ticket entry
        /// whose model has no label type therefore hides the label, even though LabelTypeText would
        /// return the ticket text.
        /// </summary>
        public bool IsShowLabel
        {
            get
            {
                return LabelType.HasValue;
            }
        }

        public bool IsInTimeLimitation
        {
            get
            {
                return model.IsInTimeLimitation(currentTime);
            }
        }

        public uint? LabelType
        {
            get
            {
                return model.LabelType;
            }
        }

        /// <summary>
        /// A war field ticket entrance always shows the localized "scenario_label_type_7" text in
        /// place of the model's label. Other resources fall back to the model's text.
        /// </summary>
        public string LabelTypeText
        {
            get
            {
                if (warFieldEntranceResource == WarFieldEntranceResource.WarFieldTicket)
                {
                    return Text.Get("limited_scenario.scenario_label_type_7");
                }
                else
                {
                    return model.LabelTypeText;
                }
            }
        }

        public bool IsLocked
        {
            get
            {
                return model.IsLocked;
            }
        }

        public uint DisplayOrder
        {
            get
            {
                return model.DisplayOrder;
            }
        }

        public uint ID
        {
            get
            {
                return model.ID;
            }
        }

        public WarFieldEntranceResource WarFieldEntranceResource
        {
            get
            {
                return warFieldEntranceResource;
            }
        }

        public void SetToBeSelected()
        {
            isSelected = true;
        }

        public void SetToBeDeselected()
        {
            isSelected = false;
        }

        /// <summary>
        /// Picks the largest whole unit and truncates it. For 1 day 5 hours, TotalDays is about 1.2
        /// and the day text gets 1. For 50 minutes, TotalHours is about 0.83, so it falls through
        /// to the minutes text with 50. Each result goes through NumericStringHalfToFull.
        /// </summary>
        public string GetReminingString()
        {
            TimeSpan remining = model.GetRemaining(currentTime);

            if (remining.TotalDays >= 1)
            {
                return CityUITools.NumericStringHalfToFull(Text.Get("limited_scenario.scenario_remaining_day", (long)remining.TotalDays));
            }
            else if (remining.TotalHours >= 1)
            {
                return CityUITools.NumericStringHalfToFull(Text.Get("limited_scenario.scenario_remaining_hour", (long)remining.TotalHours));
            }
            else
            {
                return CityUITools.NumericStringHalfToFull(Text.Get("limited_scenario.scenario_remaining_minutes", (long)remining.TotalMinutes));
            }
        }

        /// <summary>
        /// A null TimeSpan gives an empty string and a negative one gives the "ended" text.
        /// Otherwise it takes the same day, hour and minute cascade as GetReminingString. For
        /// example, 3 hours 40 minutes gives the hour text with 3.
        /// </summary>
        public string GetNextOpeningReminingString()
        {
            TimeSpan? remining = model.GetNextOpenRemaining(currentTime);

            if (!remining.HasValue)
            {
                return string.Empty;
            }
            else if (remining < new TimeSpan(0, 0, 0))
            {
                return CityUITools.NumericStringHalfToFull(Text.Get("limited_scenario.scenario_ended"));
            }
            else if (remining.Value.TotalDays >= 1)
            {
                return CityUITools.NumericStringHalfToFull(Text.Get("limited_scenario.scenario_next_day", (long)remining.Value.TotalDays));
            }
            else if (remining.Value.TotalHours >= 1)
            {
                return CityUITools.NumericStringHalfToFull(Text.Get("limited_scenario.scenario_next_hour", (long)remining.Value.TotalHours));
            }
            else
            {
                return CityUITools.NumericStringHalfToFull(Text.Get("limited_scenario.scenario_next_minutes", (long)remining.Value.TotalMinutes));
            }
        }
    }
}
