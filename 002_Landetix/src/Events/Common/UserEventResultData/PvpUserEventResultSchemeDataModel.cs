/*
 * Holds a player's PvP result for one event (point, internal rating, rating, grade and the
 * previous rating values) as typed fields mirrored into a shared dictionary. Initialize binds the
 * model to an entry and takes the sub-dictionary stored under the Pvp scheme name. Each setter
 * then updates its field and that sub-dictionary together and reassigns the entry's Data to
 * itself. Initialize must run before any property is used, since data and userEventResultData stay
 * null until then.
 */
using System.Collections.Generic;

using Landetix.Dao.PlayerData;
using Landetix.Events.Schemes;

namespace Landetix.Events.Common.UserEventResultData {
    public class PvpUserEventResultSchemeDataModel : IUserEventResultSchemeDataModel {
    
        private string key;
        private UserEventResultDataEntry userEventResultData;
        /// <summary>
        /// Sub-dictionary of the entry's Data under key; the entry holds this same object, so
        /// writes here change the entry's stored values directly.
        /// </summary>
        private Dictionary<string, object> data;
        
        private int point;
        private int internalRating;
        private int rating;
        private string ratingGrade;
        
        private int lastInternalRating;
        private int lastRating;
        private string lastRatingGrade;

        public PvpUserEventResultSchemeDataModel() {}
            
        public int EventID {
            get { return userEventResultData.EventID; }
        }
        
        public int Point {
            get { return point; }
            set {
                point = value;
                data["Point"] = point;
                // Assigning Data to itself leaves the dictionary unchanged but runs whatever the
                // Data setter does on assignment, so each change passes through it; every other
                // setter repeats this step.
                userEventResultData.Data = userEventResultData.Data;
            }
        }

        public int InternalRating {
            get { return internalRating; }
            set {
                internalRating = value;
                data["InternalRating"] = internalRating;
                userEventResultData.Data = userEventResultData.Data;
            }
        }
        
        public int Rating {
            get { return rating; }
            set {
                rating = value;
                data["Rating"] = rating;
                userEventResultData.Data = userEventResultData.Data;
            }
        }

        public string RatingGrade {
            get { return ratingGrade; }
            set {
                ratingGrade = value;
                // A null grade removes the key instead of storing null, so a cleared grade reads
                // back as missing in Initialize.
                if(null != ratingGrade) { data["RatingGrade"] = ratingGrade; }
                else { data.Remove("RatingGrade"); }
                userEventResultData.Data = userEventResultData.Data;
            }
        }

        public int LastInternalRating {
            get { return lastInternalRating; }
            set {
                lastInternalRating = value;
                data["LastInternalRating"] = lastInternalRating;
                userEventResultData.Data = userEventResultData.Data;
            }
        }
        
        public int LastRating {
            get { return lastRating; }
            set {
                lastRating = value;
                data["LastRating"] = lastRating;
                userEventResultData.Data = userEventResultData.Data;
            }
        }
        
        public string LastRatingGrade {
            get { return lastRatingGrade; }
            set {
                lastRatingGrade = value;
                if(null != lastRatingGrade) { data["LastRatingGrade"] = lastRatingGrade; }
                else { data.Remove("LastRatingGrade"); }
                userEventResultData.Data = userEventResultData.Data;
            }
        }

        public void Initialize(UserEventResultDataEntry userEventResultData) {
            key = typeof(Pvp).Name;
            this.userEventResultData = userEventResultData;
            // Requires Data to already hold a dictionary under the Pvp name, as
            // GetUserEventResultSchemeData ensures; otherwise data is null and the next line
            // throws.
            data = this.userEventResultData.Data[key] as Dictionary<string, object>;
            
            if (data.ContainsKey ("Point")) {
                // Parsing via ToString accepts a value stored as any integer type or as a digit
                // string, so a long 1200 and the string "1200" both give 1200; a non-numeric value
                // throws FormatException.
                point = int.Parse (data ["Point"].ToString ());
            } else {
                // Missing keys go through the setter, not the field, so the default 0 is also
                // written into data and the entry.
                Point = 0;
            }
            
            if (data.ContainsKey ("InternalRating")) {
                internalRating = int.Parse (data ["InternalRating"].ToString ());
            } else {
                InternalRating = 0;
            }
            
            if (data.ContainsKey ("Rating")) {
                rating = int.Parse (data ["Rating"].ToString ());
            } else {
                Rating = 0;
            }
            
            // A key that is present but holds null is treated like a missing one, and RatingGrade
            // = null then removes it.
            if (data.ContainsKey ("RatingGrade") && null != data["RatingGrade"]) {
                ratingGrade = data ["RatingGrade"].ToString ();
            } else {
                RatingGrade = null;
            }

            if (data.ContainsKey ("LastInternalRating")) {
                lastInternalRating = int.Parse (data ["LastInternalRating"].ToString ());
            } else {
                LastInternalRating = 0;
            }
            
            if (data.ContainsKey ("LastRating")) {
                lastRating = int.Parse (data ["LastRating"].ToString ());
            } else {
                LastRating = 0;
            }
            
            if (data.ContainsKey ("LastRatingGrade") && null != data["LastRatingGrade"]) {
                lastRatingGrade = data ["LastRatingGrade"].ToString ();
            } else {
                LastRatingGrade = null;
            }
        }

        public override string ToString() {
            return string.Format ("[PvpUserEventResultSchemeDataModel: EventID={0}, Point={1}, InternalRating={2}, Rating={3}, RatingGrade={4}, LastInternalRating={5}, LastRating={6}, LastRatingGrade={7}]", EventID, Point, InternalRating, Rating, RatingGrade, LastInternalRating, LastRating, LastRatingGrade);
        }
    }
}
