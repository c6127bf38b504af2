namespace TeldaRel.Scene
{
    /// <summary>
    /// Settings of the scene switch.
    /// </summary>
    public static class SceneSwitchManagerSetting
    {
        /// <summary> The transition prefab (under Resources) used when a switch names none. </summary>
        public static string DefaultTransitionPrefabName = "DefaultSceneTransition";

        /// <summary> A transition prefab for the next switch only; the switch clears it. </summary>
        public static string CustomTransitionPrefabName;

        /// <summary> What the back key hands to the switch back: the scene parameter, then the transition prefab's name. </summary>
        public static object[] BackkeyTransitionParameters = new object[] { null, null };
    }
}
