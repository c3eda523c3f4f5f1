// Stand-in for the Unity engine's Animator (no Unity here): no poses, only states picked by an int parameter, clip
// time and the clip's animation events, which reach the Animator's GameObject as messages.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
    }

    public class AnimationClip : Object
    {
        public float length;
        public bool isLooping;
        public AnimationEvent[] events = new AnimationEvent[0];
        public void AddEvent(AnimationEvent evt) => events = events.Append(evt).ToArray();
    }

    // A controller state: it plays while the int `parameter` equals `value` (no parameter: the entry state); its clip
    // runs at the Animator's speed times the float `speedParameter` if named (1 while that parameter is unset).
    public class AnimatorState
    {
        public string parameter, speedParameter;
        public int value;
        public AnimationClip clip;
    }

    public class RuntimeAnimatorController : Object
    {
        public List<AnimatorState> states = new List<AnimatorState>();
        public void AddState(AnimationClip clip, string parameter, int value, string speedParameter) =>
            states.Add(new AnimatorState { clip = clip, parameter = parameter, value = value, speedParameter = speedParameter });
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public AnimatorState currentState { get; private set; }
        public float currentTime { get; private set; }

        public void SetInteger(string name, int value) => ints[name] = value;
        public int GetInteger(string name) => ints.TryGetValue(name, out var v) ? v : 0;
        public void SetFloat(string name, float value) => floats[name] = value;

        // Called by Host once a frame after Update: every active, enabled Animator advances.
        public static void StepAll(float deltaTime)
        {
            foreach (var a in FindObjectsOfType<Animator>()) if (a) a.Step(deltaTime);
        }

        void Step(float dt)
        {
            var states = runtimeAnimatorController ? runtimeAnimatorController.states : null;
            if (states == null || states.Count == 0) return;
            var next = states.FirstOrDefault(s => s.parameter != null && GetInteger(s.parameter) == s.value)
                ?? currentState ?? states.FirstOrDefault(s => s.parameter == null) ?? states[0];
            if (next != currentState) { currentState = next; currentTime = 0; }
            var clip = next.clip;
            if (clip == null) return;
            float t0 = currentTime, t1 = t0 + dt * speed * (next.speedParameter != null && floats.TryGetValue(next.speedParameter, out var m) ? m : 1f);
            if (clip.isLooping && clip.length > 0)
                while (t1 >= clip.length) { Fire(clip, t0, clip.length); t0 = 0; t1 -= clip.length; }
            currentTime = t1;
            Fire(clip, t0, t1);
        }

        void Fire(AnimationClip clip, float from, float to)
        {
            foreach (var e in clip.events.Where(e => e.time >= from && e.time < to).OrderBy(e => e.time).ToList())
                if (this) gameObject.SendMessage(e.functionName, e.intParameter, SendMessageOptions.DontRequireReceiver);
        }
    }
}
