/*
 * Returns the scene's existing event HUD if an EventUIController is found. Otherwise it
 * instantiates the HUD prefab from Resources and initializes that new controller once.
 */
using UnityEngine;
using Landetix.Events;
using TeldaRel;

public static class EventUIHudBuilder {
    public static GameObject Create()
    {
        var instance = Object.FindObjectOfType<EventUIController>();
        if (instance != null) {
            return instance.gameObject;
        }

        var hud = Object.Instantiate(Resources.Load("Prefabs/EventUIHud")) as GameObject;
        instance = hud.GetComponent<EventUIController>();
        if (instance != null) {
            instance.Initialize();
        }
        return hud;
    }
}
