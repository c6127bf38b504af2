/*
 * Builds a default UserFacade for a new user from two fixed static tables: one facility record
 * keyed by field name, and a nested deck table.
 */
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Model.User {
    public class UserFacadeBuilder {
        /// <summary>
        /// A non-generic IDictionary view over string keys and boxed int values.
        /// </summary>
        private static readonly IDictionary defaultFacilityData = new Dictionary<string, object> {
            {"ID", 1},
            {"TerritoryID", 0},
            {"PanelID", 0},
            {"FacilityID", 1},
            {"FacilityLevel", 1},
            {"CurrentState", 3},
            {"LastHarvestTime", 0},
            {"FinishUpgradingTime", 0}
        };

        /// <summary>
        /// One outer entry keyed 1 maps inner key 1 to a list of three uint values.
        /// </summary>
        private static readonly IDictionary<byte, IDictionary<byte, IList<uint>>> defaultDeckData = new Dictionary<byte, IDictionary<byte, IList<uint>>> {
            {1, new Dictionary<byte, IList<uint>> { 
                {1, new List<uint>{10200022, 10100116, 10100202}}
                }
            }
        };

        /// <summary>
        /// Each call passes the same two static table references to the UserFacade constructor.
        /// </summary>
        public UserFacade BuildDefault() {
            return new UserFacade(defaultFacilityData, defaultDeckData);
        }
    }
}
