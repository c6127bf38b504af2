/*
 * Wraps one stored event result entry and hands out per-scheme models over it. Each model is
 * created the first time it is asked for and is then cached by scheme type name for later calls.
 */
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Dao.PlayerData;

namespace Landetix.Events.Common.UserEventResultData
{
    public class UserEventResultDataModel : IUserEventResultDataModel
    {
        private UserEventResultDataEntry userEventResultData;
        private Dictionary<string, IUserEventResultSchemeDataModel> userEventResultSchemeDataModelMap;
        
        public UserEventResultDataModel (UserEventResultDataEntry userEventResultData)
        {
            this.userEventResultData = userEventResultData;
            this.userEventResultSchemeDataModelMap = new Dictionary<string, IUserEventResultSchemeDataModel>();
        }
      
        public uint ID {
            get { return userEventResultData.ID; }
        }
        
        public int EventID {
            get { return userEventResultData.EventID; }
        }
        
        public TSchemeData GetUserEventResultSchemeData<TScheme, TSchemeData>()
                where TScheme : IEventScheme
                where TSchemeData : class, IUserEventResultSchemeDataModel, new()
        {
            string key = typeof(TScheme).Name;
            if(userEventResultSchemeDataModelMap.ContainsKey(key)) {
                // If a model of a different class than TSchemeData is cached under the same scheme
                // name, this returns null.
                return userEventResultSchemeDataModelMap [key] as TSchemeData;
            }
            if(null == userEventResultData.Data) { userEventResultData.Data = new Dictionary<string, object>(); }
            // An empty sub-dictionary is added under the scheme name before Initialize so the
            // scheme model finds its data; Data is then reassigned so its setter sees the change.
            if(!userEventResultData.Data.ContainsKey(key)) {
                Dictionary<string, object> data = userEventResultData.Data;
                data.Add(key, new Dictionary<string, object>());
                userEventResultData.Data = data;
            }

            TSchemeData schemeDataModel = new TSchemeData();
            schemeDataModel.Initialize (userEventResultData);
            userEventResultSchemeDataModelMap.Add (key, schemeDataModel);
            return schemeDataModel;
        }
    }
}
