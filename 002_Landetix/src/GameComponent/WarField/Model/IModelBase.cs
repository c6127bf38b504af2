/*
 * Exposes gameObject and GetComponent by Type, the same members a Unity Component has, so models
 * can be used where those are read.
 */
using UnityEngine;

namespace Landetix.GameComponent.WarField.Model {
    public interface IModelBase {
        GameObject gameObject { get; }

        Component GetComponent(System.Type type);
    }
}
