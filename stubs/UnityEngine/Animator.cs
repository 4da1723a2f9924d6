// Stand-in for Unity's Animator: parameters kept and read back, a clip table set by the scene, the state of the last trigger, and clip events sent to the object.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
    }

    [Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;

        public AnimationEvent() { }

        public AnimationEvent(float time, string functionName, string stringParameter = null)
        {
            this.time = time;
            this.functionName = functionName;
            this.stringParameter = stringParameter;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        internal float stateLength;

        public bool IsName(string name) { return name == stateName || name == "Base Layer." + stateName; }
        public float length { get { return stateLength; } }
    }

    public class Animator : Behaviour
    {
        [Serializable]
        class Clip
        {
            public string name;
            public float length;
            public AnimationEvent[] events;
        }

        List<Clip> clips = new List<Clip>();
        List<AnimatorControllerParameter> declared = new List<AnimatorControllerParameter>();
        [NonSerialized] Dictionary<string, float> values = new Dictionary<string, float>();
        [NonSerialized] Clip current;
        [NonSerialized] string currentName;
        [NonSerialized] float currentTime;
        [NonSerialized] int nextEvent;

        // The scene's clip table: the state a trigger of that name enters, its length and its events
        // (SendMessage to this object once the state has played that long). Declares the trigger.
        // The first clip is the state the Animator starts in.
        public void SetClip(string state, float length, params AnimationEvent[] events)
        {
            clips.RemoveAll(c => c.name == state);
            clips.Add(new Clip { name = state, length = length, events = events.OrderBy(e => e.time).ToArray() });
            AddParameter(state, AnimatorControllerParameterType.Trigger);
        }

        // Declares a parameter of the controller (what `parameters` lists).
        public void AddParameter(string name, AnimatorControllerParameterType type)
        {
            if (!declared.Exists(p => p.name == name))
            {
                declared.Add(new AnimatorControllerParameter { name = name, type = type });
            }
        }

        public AnimatorControllerParameter[] parameters { get { return declared.ToArray(); } }

        public void SetFloat(string name, float value) { values[name] = value; }
        public float GetFloat(string name) { return values.TryGetValue(name, out float v) ? v : 0f; }
        public void SetBool(string name, bool value) { values[name] = value ? 1f : 0f; }
        public bool GetBool(string name) { return GetFloat(name) != 0f; }
        /// <summary>
        /// Unity only sets the trigger for transitions, changing state in a later update; here the
        /// state switches at once, restarting time and events, and a name without a clip gives a
        /// state of length 0.
        /// </summary>
        public void SetTrigger(string name) { Enter(name); }

        void Enter(string stateName)
        {
            currentName = stateName;
            current = clips.Find(c => c.name == stateName);
            currentTime = 0f;
            nextEvent = 0;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // layerIndex is ignored: there is one layer.
            EnterFirstState();
            return new AnimatorStateInfo { stateName = currentName ?? "", stateLength = current != null ? current.length : 0f };
        }

        void EnterFirstState()
        {
            if (currentName == null && clips.Count > 0)
            {
                Enter(clips[0].name);
            }
        }

        void Update()
        {
            EnterFirstState();
            if (current == null || current.events == null)
            {
                return;
            }
            Clip playing = current;
            currentTime += Time.deltaTime;
            // Each event fires once per entry and the state never ends; in Unity transitions leave
            // a state and a looping clip repeats its events.
            while (current == playing && nextEvent < playing.events.Length && playing.events[nextEvent].time <= currentTime)
            {
                AnimationEvent e = playing.events[nextEvent++];
                gameObject.SendMessage(e.functionName, e.stringParameter, SendMessageOptions.RequireReceiver);
            }
        }
    }
}
