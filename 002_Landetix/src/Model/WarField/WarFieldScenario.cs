/*
 * Provides two IWarFieldScenario implementations. WarFieldScenario forwards ID, title, year and
 * the time-limit check to a ScenarioModel. NullWarFieldScenario takes its place when there is no
 * scenario, reporting ID 0, empty strings and no time limit, so callers need no null checks.
 */
using Landetix.Model.Scenario;

namespace Landetix.Model.WarField
{
	public class WarFieldScenario : IWarFieldScenario
	{
		private ScenarioModel scenarioModel;
		
		public WarFieldScenario (ScenarioModel scenarioModel)
		{
			this.scenarioModel=scenarioModel;
		}
		
		public uint ID
		{
			get{ return scenarioModel.ID; }
		}
		
		public string Title
		{
			get{ return scenarioModel.Title; }
		}
		
		public string Year
		{
			get{ return scenarioModel.Year; }
		}

		public bool HasTimeLimitation(){
			return scenarioModel.HasTimeLimitation ();
		}
	}
	
	public class NullWarFieldScenario : IWarFieldScenario
	{
		
		public NullWarFieldScenario (){
			
		}

		public uint ID
		{
			get{ return 0; }
		}
		
		public string Title
		{
			get{ return string.Empty; }
		}
		
		public string Year
		{
			get{ return string.Empty; }
		}

		public bool HasTimeLimitation(){
			return false;
		}
		
	}
}
