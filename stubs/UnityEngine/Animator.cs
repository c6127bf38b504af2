// Stand-in for the game engine (UnityEngine): the state-machine animator. Nothing is posed here: it
// keeps the state last played, its start time and speed, and the parameters set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<int, int> m_States = new Dictionary<int, int>();
        readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

        public float speed { get; set; } = 1f;

        public static int StringToHash(string name) => Shader.PropertyToID("Animator/" + name);

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);

        // layer -1 is the first layer; a normalized time of -infinity keeps the state's current time.
        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_States[layer < 0 ? 0 : layer] = StringToHash(stateName);
            if (!float.IsNegativeInfinity(normalizedTime)) m_Parameters["@time" + (layer < 0 ? 0 : layer)] = normalizedTime;
        }

        public void SetFloat(string name, float value) => m_Parameters[name] = value;
        public float GetFloat(string name) => m_Parameters.TryGetValue(name, out object v) && v is float f ? f : 0f;
    }
}
