// Stand-in for UnityEngine.Animator and its controller: parameters, the current state per layer, and the controller's transitions (plain data, no playback).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        static readonly ConcurrentDictionary<int, string> _names = new ConcurrentDictionary<int, string>();
        static readonly List<Animator> _live = new List<Animator>();

        [SerializeField]
        RuntimeAnimatorController _controller;
        readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();
        readonly HashSet<int> _triggers = new HashSet<int>();
        readonly Dictionary<int, AnimatorStateInfo> _states = new Dictionary<int, AnimatorStateInfo>();
        readonly Dictionary<string, int> _layerIndices = new Dictionary<string, int> { { "Base Layer", 0 } };
        List<StateMachineBehaviour> _behaviours;
        readonly Dictionary<AnimatorControllerState, List<StateMachineBehaviour>> _stateBehaviours = new Dictionary<AnimatorControllerState, List<StateMachineBehaviour>>();
        AnimatorControllerState _machineState;
        bool _machineEntered;
        readonly Dictionary<string, AnimatorControllerState> _layerStates = new Dictionary<string, AnimatorControllerState>();
        readonly Dictionary<string, float> _stateTimes = new Dictionary<string, float>();

        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }

        Animator()
        {
            lock (_live)
            {
                _live.Add(this);
            }
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return _controller; }
            set
            {
                if (ReferenceEquals(_controller, value))
                {
                    return;
                }
                ExitMachineState();
                _controller = value;
                _behaviours = null;
                _machineState = null;
                _machineEntered = false;
                _layerStates.Clear();
            }
        }

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
                }
            }
            int hash = (int)~crc;
            _names.TryAdd(hash, name ?? "");
            return hash;
        }

        public void SetFloat(int id, float value)
        {
            _floats[id] = value;
        }

        public float GetFloat(int id)
        {
            return _floats.TryGetValue(id, out float v) ? v : 0f;
        }

        public void SetInteger(int id, int value)
        {
            _floats[id] = value;
        }

        public void SetBool(int id, bool value)
        {
            _bools[id] = value;
        }

        public bool GetBool(int id)
        {
            if (_triggers.Contains(id))
            {
                return true;
            }
            return _bools.TryGetValue(id, out bool v) && v;
        }

        public void SetTrigger(int id)
        {
            _triggers.Add(id);
        }

        public void Play(int stateNameHash)
        {
            Play(stateNameHash, -1, float.NegativeInfinity);
        }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            SetState(stateNameHash, layer);
        }

        void SetState(int hash, int layer)
        {
            string name;
            _names.TryGetValue(hash, out name);
            int fullPath = hash;
            int shortName = hash;
            int index = layer < 0 ? 0 : layer;
            if (name != null)
            {
                int dot = name.LastIndexOf('.');
                if (dot > 0)
                {
                    shortName = StringToHash(name.Substring(dot + 1));
                    index = layer < 0 ? LayerIndex(name.Substring(0, dot)) : layer;
                }
                else
                {
                    fullPath = StringToHash(LayerName(index) + "." + name);
                }
            }
            _states[index] = new AnimatorStateInfo(fullPath);
            EnterMachineState(_controller?.FindState(fullPath, shortName));
        }

        int LayerIndex(string layerName)
        {
            if (!_layerIndices.TryGetValue(layerName, out int index))
            {
                index = _layerIndices.Count;
                _layerIndices[layerName] = index;
            }
            return index;
        }

        string LayerName(int index)
        {
            foreach (var kv in _layerIndices)
            {
                if (kv.Value == index)
                {
                    return kv.Key;
                }
            }
            return index == 0 ? "Base Layer" : "Layer " + index;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return _states.TryGetValue(layerIndex, out AnimatorStateInfo info) ? info : default(AnimatorStateInfo);
        }

        public void Update(float deltaTime)
        {
            Step(deltaTime);
        }

        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            string bone = humanBoneId.ToString();
            Transform[] all = transform.GetComponentsInChildren<Transform>(true);
            return all.FirstOrDefault(t => t.name == bone)
                ?? all.FirstOrDefault(t => t.name.EndsWith(bone, StringComparison.OrdinalIgnoreCase));
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            return Behaviours().OfType<T>().FirstOrDefault();
        }

        List<StateMachineBehaviour> Behaviours()
        {
            if (_behaviours == null)
            {
                _behaviours = new List<StateMachineBehaviour>();
                _stateBehaviours.Clear();
                if (_controller != null)
                {
                    foreach (AnimatorControllerState s in _controller.states)
                    {
                        _stateBehaviours[s] = s.behaviours.Where(b => b != null).Select(CopyBehaviour).ToList();
                        _behaviours.AddRange(_stateBehaviours[s]);
                    }
                    _behaviours.AddRange(_controller.behaviours.Where(b => b != null).Select(CopyBehaviour));
                }
            }
            return _behaviours;
        }

        static StateMachineBehaviour CopyBehaviour(StateMachineBehaviour template)
        {
            var copy = (StateMachineBehaviour)Activator.CreateInstance(template.GetType(), true);
            for (Type t = template.GetType(); t != null && t != typeof(StateMachineBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly)
                    {
                        f.SetValue(copy, f.GetValue(template));
                    }
                }
            }
            copy.name = template.name;
            return copy;
        }

        IEnumerable<StateMachineBehaviour> StateBehaviours(AnimatorControllerState state)
        {
            if (state == null)
            {
                return Enumerable.Empty<StateMachineBehaviour>();
            }
            Behaviours();
            return _stateBehaviours.TryGetValue(state, out List<StateMachineBehaviour> list) ? list.ToArray() : new StateMachineBehaviour[0];
        }

        void ExitMachineState()
        {
            if (_machineState != null && _machineEntered)
            {
                AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
                foreach (StateMachineBehaviour b in StateBehaviours(_machineState))
                {
                    b.OnStateExit(this, info, 0);
                }
            }
            _machineEntered = false;
        }

        void EnterMachineState(AnimatorControllerState state)
        {
            if (state == null)
            {
                return;
            }
            if (state.layer != "Base Layer")
            {
                EnterLayerState(state);
                return;
            }
            ExitMachineState();
            _machineState = state;
            AnimatorStateInfo info = EnterLayerState(state);
            _machineEntered = true;
            foreach (StateMachineBehaviour b in StateBehaviours(state))
            {
                b.OnStateEnter(this, info, 0);
            }
        }

        AnimatorStateInfo EnterLayerState(AnimatorControllerState state)
        {
            string layer = state.layer;
            _layerStates[layer] = state;
            _stateTimes[layer] = 0f;
            AnimatorStateInfo info = new AnimatorStateInfo(StringToHash(layer + "." + state.shortName));
            _states[LayerIndex(layer)] = info;
            return info;
        }

        bool Holds(string condition)
        {
            string[] p = condition.Split(' ');
            if (p.Length == 1)
            {
                return p[0].StartsWith("!") ? !GetBool(StringToHash(p[0].Substring(1))) : GetBool(StringToHash(p[0]));
            }
            float v = GetFloat(StringToHash(p[0]));
            float x = float.Parse(p[2], System.Globalization.CultureInfo.InvariantCulture);
            return p[1] == ">" ? v > x : p[1] == "<" ? v < x : p[1] == "!=" ? v != x : v == x;
        }

        bool TryTransitions(IEnumerable<AnimatorTransition> transitions, string layer, bool exitDue)
        {
            foreach (AnimatorTransition t in transitions)
            {
                AnimatorControllerState to = _controller.FindState(t.to);
                if (to == null || to.layer != layer || (t.exit && !exitDue) || !t.when.All(Holds))
                {
                    continue;
                }
                foreach (string c in t.when.Where(c => !c.Contains(' ') && _triggers.Contains(StringToHash(c))))
                {
                    _triggers.Remove(StringToHash(c));
                }
                EnterMachineState(to);
                return true;
            }
            return false;
        }

        void StepLayers(float deltaTime)
        {
            foreach (string layer in _controller.states.Select(s => s.layer).Distinct().ToArray())
            {
                if (!_layerStates.TryGetValue(layer, out AnimatorControllerState current))
                {
                    current = _controller.states.First(s => s.layer == layer);
                    EnterMachineState(current);
                }
                _stateTimes[layer] += deltaTime;
                bool exitDue = current.length > 0f && _stateTimes[layer] >= current.length;
                if (!TryTransitions(_controller.anyState.Where(t => _controller.FindState(t.to) != current), layer, exitDue))
                {
                    TryTransitions(current.transitions, layer, exitDue);
                }
            }
        }

        void Step(float deltaTime)
        {
            if (_controller == null || _controller.states.Count == 0)
            {
                return;
            }
            StepLayers(deltaTime);
            foreach (AnimatorControllerState s in _controller.states)
            {
                int trigger = string.IsNullOrEmpty(s.trigger) ? 0 : StringToHash(s.trigger);
                if (trigger != 0 && _triggers.Contains(trigger))
                {
                    _triggers.Remove(trigger);
                    EnterMachineState(s);
                    break;
                }
            }
            AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
            AnimatorControllerState current = _machineState;
            foreach (StateMachineBehaviour b in StateBehaviours(current))
            {
                if (!_destroyed && ReferenceEquals(current, _machineState))
                {
                    b.OnStateUpdate(this, info, 0);
                }
            }
        }

        internal static void TickAll(float deltaTime)
        {
            Animator[] all;
            lock (_live)
            {
                _live.RemoveAll(a => a._destroyed);
                all = _live.ToArray();
            }
            foreach (Animator a in all)
            {
                if (a._destroyed || a._gameObject == null || !a.isActiveAndEnabled)
                {
                    continue;
                }
                try
                {
                    a.Step(deltaTime * a.speed);
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }
    }

    public struct AnimatorStateInfo
    {
        readonly int _fullPathHash;

        internal AnimatorStateInfo(int fullPathHash)
        {
            _fullPathHash = fullPathHash;
        }

        public int fullPathHash
        {
            get { return _fullPathHash; }
        }
    }

    public class ScriptableObject : Object
    {
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public List<AnimatorControllerState> states = new List<AnimatorControllerState>();
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();

        public List<AnimatorTransition> anyState = new List<AnimatorTransition>();

        internal AnimatorControllerState FindState(int fullPathHash, int shortNameHash)
        {
            foreach (AnimatorControllerState s in states)
            {
                if (Animator.StringToHash(s.layer + "." + s.shortName) == fullPathHash || Animator.StringToHash(s.shortName) == shortNameHash)
                {
                    return s;
                }
            }
            return null;
        }

        internal AnimatorControllerState FindState(string name)
        {
            return states.FirstOrDefault(s => s.name == name || s.layer + "." + s.shortName == name);
        }
    }

    [Serializable]
    public class AnimatorControllerState
    {
        public string name = "";
        public string trigger = "";
        public float length;
        public List<AnimatorTransition> transitions = new List<AnimatorTransition>();
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();

        internal string layer
        {
            get { return name.Contains(".") ? name.Substring(0, name.LastIndexOf('.')) : "Base Layer"; }
        }

        internal string shortName
        {
            get { return name.Substring(name.LastIndexOf('.') + 1); }
        }
    }

    [Serializable]
    public class AnimatorTransition
    {
        public string to = "";
        public List<string> when = new List<string>();
        public bool exit;
    }

    public enum HumanBodyBones
    {
        Hips,
        LeftUpperLeg,
        RightUpperLeg,
        LeftLowerLeg,
        RightLowerLeg,
        LeftFoot,
        RightFoot,
        Spine,
        Chest,
        Neck,
        Head,
        LeftShoulder,
        RightShoulder,
        LeftUpperArm,
        RightUpperArm,
        LeftLowerArm,
        RightLowerArm,
        LeftHand,
        RightHand,
        LeftToes,
        RightToes,
        LeftEye,
        RightEye,
        Jaw,
        UpperChest = 54,
        LastBone = 55
    }
}
