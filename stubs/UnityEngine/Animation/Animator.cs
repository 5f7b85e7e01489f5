// Stand-in for the Unity engine: Animator (parameters and state are kept; clips are not played).
// Animation events come from a table that the start program fills with AddEvent.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationEvent { }

    public struct AnimatorStateInfo
    {
        readonly string m_Name;
        internal AnimatorStateInfo(string name) { m_Name = name; }
        public bool IsName(string name) => m_Name != null && (name == m_Name || name == "Base Layer." + m_Name);
    }

    public class Animator : Behaviour
    {
        // Lists rather than dictionaries, so that an Instantiate'd animator gets its own copy.
        struct Param { public string name; public float value; }
        struct Link { public string key; public float delay; public string method; public object argument; public string state; }

        List<Link> m_Links = new List<Link>();
        // Parameter values are runtime state: a copy made by Instantiate starts without them.
        [NonSerialized] List<Param> m_Params = new List<Param>();
        [NonSerialized] List<string> m_Triggers = new List<string>();
        public float speed = 1f;

        // Stand-in only: the state the animator is in (set by Play or by a transition of the table);
        // the start program may set the entry state.
        public string currentState;

        // Stand-in only, for the start program: when the parameter `parameterOrState` is triggered or set
        // (a bool to true, a number to a new value) or that state is played, `method` is sent with
        // SendMessage (with `argument` when given) to this GameObject after `delay` seconds of game time.
        public void AddEvent(string parameterOrState, float delay, string method, object argument = null)
        {
            m_Links.Add(new Link { key = parameterOrState, delay = delay, method = method, argument = argument });
        }

        // Stand-in only: a trigger (or a bool set to true) moves the animator into `state`, whose
        // events then run too.
        public void AddTransition(string parameter, string state)
        {
            m_Links.Add(new Link { key = parameter, state = state });
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(currentState);

        public void Play(string stateName) { EnterState(stateName); }

        public void SetTrigger(string name)
        {
            if (!m_Triggers.Contains(name)) m_Triggers.Add(name);
            // A trigger that the table knows is taken at once; others wait, as with no transition.
            if (m_Links.Exists(l => l.key == name))
            {
                m_Triggers.Remove(name);
                Fire(name);
            }
        }

        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            Store(name, value ? 1f : 0f);
            if (value && !was) Fire(name);
        }

        public void SetFloat(string name, float value)
        {
            float was = Read(name, out bool known);
            Store(name, value);
            if (!known || was != value) Fire(name);
        }

        public void SetInteger(string name, int value) { SetFloat(name, value); }

        public bool GetBool(string name) => Read(name, out _) != 0f || m_Triggers.Contains(name);

        float Read(string name, out bool known)
        {
            foreach (Param p in m_Params) if (p.name == name) { known = true; return p.value; }
            known = false;
            return 0f;
        }

        void Store(string name, float value)
        {
            for (int i = 0; i < m_Params.Count; i++) if (m_Params[i].name == name) { m_Params[i] = new Param { name = name, value = value }; return; }
            m_Params.Add(new Param { name = name, value = value });
        }

        void EnterState(string state)
        {
            currentState = state;
            Schedule(state);
        }

        void Fire(string parameter)
        {
            Schedule(parameter);
            foreach (Link l in m_Links.ToArray()) if (l.key == parameter && l.state != null) EnterState(l.state);
        }

        void Schedule(string key)
        {
            if (speed <= 0f || !isActiveAndEnabled) return;
            foreach (Link l in m_Links)
            {
                if (l.key != key || l.method == null) continue;
                Link e = l;
                Engine.Schedule(e.delay / speed, () =>
                {
                    if (!isActiveAndEnabled) return;
                    if (e.argument == null) gameObject.SendMessage(e.method);
                    else gameObject.SendMessage(e.method, e.argument);
                });
            }
        }
    }
}
