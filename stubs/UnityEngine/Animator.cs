// Stand-in for the Unity engine (UnityEngine): Animator and AnimatorStateInfo. No animation is drawn; states the host registers carry a clip length and clip events.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        readonly string state;
        internal AnimatorStateInfo(string state) { this.state = state; }

        public bool IsName(string name) =>
            state != null && (name == state || name == "Base Layer." + state);
    }

    /// <summary>Plays one state at a time. Host API: AddState/AddEvent register clip lengths and events; while a state
    /// plays (time scaled by speed) each event whose time passes is sent to every MonoBehaviour on the GameObject that
    /// has a method of that name, as Unity does with animation clip events. Looping states repeat their events.</summary>
    public sealed class Animator : Behaviour
    {
        sealed class State
        {
            public float length;
            public bool loop;
            public readonly List<(float time, string method, object argument)> events = new List<(float, string, object)>();
        }

        Dictionary<string, State> states = new Dictionary<string, State>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        string current;
        float stateTime;     // seconds since the state started (not wrapped)
        bool fresh;          // just started: events at the start time fire on the next advance
        int playCount;       // changes on every Play, so events of a replaced state stop firing

        public float speed { get; set; } = 1f;

        // ---- host API ----

        /// <summary>Registers (or redefines) a state with its clip length in seconds.</summary>
        public void AddState(string name, float length, bool loop = false)
        {
            if (!states.TryGetValue(name, out State s)) states[name] = s = new State();
            s.length = length;
            s.loop = loop;
        }

        /// <summary>Adds a clip event: at <paramref name="time"/> seconds into the state, <paramref name="method"/> is called
        /// (with <paramref name="argument"/> if the method takes one parameter). An unregistered state is registered with
        /// length = time.</summary>
        public void AddEvent(string state, float time, string method, object argument = null)
        {
            if (!states.TryGetValue(state, out State s)) { AddState(state, time); s = states[state]; }
            s.events.Add((time, method, argument));
        }

        // ---- Unity API ----

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);

        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (float.IsNegativeInfinity(normalizedTime) && stateName == current) return; // keeps playing
            current = stateName;
            playCount++;
            float length = states.TryGetValue(stateName, out State s) ? s.length : 0f;
            stateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * length;
            fresh = true;
        }

        public void SetBool(string name, bool value) => bools[name] = value;

        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(current);

        internal override void OnEngineFrame()
        {
            if (current == null || !states.TryGetValue(current, out State s)) return;
            float from = stateTime;
            bool inclusiveStart = fresh;
            fresh = false;
            float to = from + Time.deltaTime * speed;
            if (!s.loop && s.length > 0f) to = Math.Min(to, s.length);
            if (to < from || (to == from && !inclusiveStart)) return;
            stateTime = to;

            // Collect the events passed in (from, to] (or [from, to] on the first frame), loop by loop.
            var due = new List<(float at, string method, object argument)>();
            if (s.loop && s.length > 0f)
            {
                for (int k = (int)Math.Floor(from / s.length); k <= (int)Math.Floor(to / s.length); k++)
                    foreach (var e in s.events)
                    {
                        float at = k * s.length + e.time;
                        if ((at > from || (inclusiveStart && at == from)) && at <= to) due.Add((at, e.method, e.argument));
                    }
            }
            else
                foreach (var e in s.events)
                    if ((e.time > from || (inclusiveStart && e.time == from)) && e.time <= to) due.Add((e.time, e.method, e.argument));
            due.Sort((a, b) => a.at.CompareTo(b.at));

            int play = playCount;
            foreach (var e in due)
            {
                if (play != playCount || this == null) break; // an event played another state or destroyed us
                Send(e.method, e.argument);
            }
        }

        void Send(string method, object argument)
        {
            foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
            {
                if (mb == null) continue;
                MethodInfo m = FindMethod(mb.GetType(), method);
                if (m == null) continue;
                ParameterInfo[] ps = m.GetParameters();
                object[] args = ps.Length == 0 ? null : new[] { Convert(argument, ps[0].ParameterType) };
                try { m.Invoke(mb, args); }
                catch (Exception ex) { EngineLoop.Report(ex); } // reported like a failing Update; the other events still run
            }
        }

        static MethodInfo FindMethod(Type t, string name)
        {
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1) return m;
            return null;
        }

        static object Convert(object value, Type type)
        {
            if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            if (type.IsEnum) return value is string s ? Enum.Parse(type, s) : Enum.ToObject(type, System.Convert.ToInt64(value));
            return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
