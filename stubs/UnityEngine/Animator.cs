// Stand-in for UnityEngine.Animator and its state types: a holder of parameters and of the current state per layer, with no playback.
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
        readonly Dictionary<int, int> _ints = new Dictionary<int, int>();
        readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();
        readonly HashSet<int> _triggers = new HashSet<int>();
        readonly Dictionary<int, AnimatorStateInfo> _states = new Dictionary<int, AnimatorStateInfo>();
        readonly Dictionary<string, int> _layerIndices = new Dictionary<string, int> { { "Base Layer", 0 } };
        readonly Dictionary<int, float> _layerWeights = new Dictionary<int, float>();
        List<StateMachineBehaviour> _behaviours;
        readonly Dictionary<AnimatorControllerState, List<StateMachineBehaviour>> _stateBehaviours = new Dictionary<AnimatorControllerState, List<StateMachineBehaviour>>();
        AnimatorControllerState _machineState;
        bool _machineEntered;

        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public bool logWarnings { get; set; } = true;
        public bool fireEvents { get; set; } = true;
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }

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
            }
        }

        public bool hasBoundPlayables
        {
            get { return _controller != null; }
        }

        public bool isInitialized
        {
            get { return _controller != null; }
        }

        public int layerCount
        {
            get { return _layerIndices.Count; }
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

        public void SetFloat(string name, float value)
        {
            SetFloat(StringToHash(name), value);
        }

        public void SetFloat(int id, float value)
        {
            _floats[id] = value;
        }

        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            SetFloat(StringToHash(name), value);
        }

        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            SetFloat(id, value);
        }

        public float GetFloat(string name)
        {
            return GetFloat(StringToHash(name));
        }

        public float GetFloat(int id)
        {
            return _floats.TryGetValue(id, out float v) ? v : 0f;
        }

        public void SetInteger(string name, int value)
        {
            SetInteger(StringToHash(name), value);
        }

        public void SetInteger(int id, int value)
        {
            _ints[id] = value;
        }

        public int GetInteger(string name)
        {
            return GetInteger(StringToHash(name));
        }

        public int GetInteger(int id)
        {
            return _ints.TryGetValue(id, out int v) ? v : 0;
        }

        public void SetBool(string name, bool value)
        {
            SetBool(StringToHash(name), value);
        }

        public void SetBool(int id, bool value)
        {
            _bools[id] = value;
        }

        public bool GetBool(string name)
        {
            return GetBool(StringToHash(name));
        }

        public bool GetBool(int id)
        {
            if (_triggers.Contains(id))
            {
                return true;
            }
            return _bools.TryGetValue(id, out bool v) && v;
        }

        public void SetTrigger(string name)
        {
            SetTrigger(StringToHash(name));
        }

        public void SetTrigger(int id)
        {
            _triggers.Add(id);
        }

        public void ResetTrigger(string name)
        {
            ResetTrigger(StringToHash(name));
        }

        public void ResetTrigger(int id)
        {
            _triggers.Remove(id);
        }

        public bool IsTriggerSet(int id)
        {
            return _triggers.Contains(id);
        }

        public bool IsParameterControlledByCurve(int id)
        {
            return false;
        }

        public void Play(string stateName)
        {
            Play(StringToHash(stateName), -1, float.NegativeInfinity);
        }

        public void Play(string stateName, int layer)
        {
            Play(StringToHash(stateName), layer, float.NegativeInfinity);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        public void Play(int stateNameHash)
        {
            Play(stateNameHash, -1, float.NegativeInfinity);
        }

        public void Play(int stateNameHash, int layer)
        {
            Play(stateNameHash, layer, float.NegativeInfinity);
        }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            SetState(stateNameHash, layer, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
        }

        public void PlayInFixedTime(int stateNameHash, int layer = -1, float fixedTime = float.NegativeInfinity)
        {
            SetState(stateNameHash, layer, 0f);
        }

        public void CrossFade(string stateName, float transitionDuration)
        {
            CrossFade(StringToHash(stateName), transitionDuration, -1, float.NegativeInfinity);
        }

        public void CrossFade(string stateName, float transitionDuration, int layer)
        {
            CrossFade(StringToHash(stateName), transitionDuration, layer, float.NegativeInfinity);
        }

        public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime)
        {
            CrossFade(StringToHash(stateName), transitionDuration, layer, normalizedTime);
        }

        public void CrossFade(int stateNameHash, float transitionDuration)
        {
            CrossFade(stateNameHash, transitionDuration, -1, float.NegativeInfinity);
        }

        public void CrossFade(int stateNameHash, float transitionDuration, int layer)
        {
            CrossFade(stateNameHash, transitionDuration, layer, float.NegativeInfinity);
        }

        public void CrossFade(int stateNameHash, float transitionDuration, int layer, float normalizedTime)
        {
            Play(stateNameHash, layer, normalizedTime);
        }

        public void CrossFadeInFixedTime(string stateName, float transitionDuration, int layer = -1)
        {
            CrossFade(StringToHash(stateName), transitionDuration, layer, float.NegativeInfinity);
        }

        public void CrossFadeInFixedTime(int stateNameHash, float transitionDuration, int layer = -1)
        {
            CrossFade(stateNameHash, transitionDuration, layer, float.NegativeInfinity);
        }

        void SetState(int hash, int layer, float normalizedTime)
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
            _states[index] = new AnimatorStateInfo(fullPath, shortName, normalizedTime, speed);
            if (index == 0)
            {
                EnterMachineState(_controller?.FindState(fullPath, shortName));
            }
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

        public int GetLayerIndex(string layerName)
        {
            return _layerIndices.TryGetValue(layerName, out int index) ? index : -1;
        }

        public string GetLayerName(int layerIndex)
        {
            return LayerName(layerIndex);
        }

        public float GetLayerWeight(int layerIndex)
        {
            return _layerWeights.TryGetValue(layerIndex, out float w) ? w : layerIndex == 0 ? 1f : 0f;
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            _layerWeights[layerIndex] = weight;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return _states.TryGetValue(layerIndex, out AnimatorStateInfo info) ? info : default(AnimatorStateInfo);
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return default(AnimatorStateInfo);
        }

        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        public void Rebind()
        {
            _floats.Clear();
            _ints.Clear();
            _bools.Clear();
            _triggers.Clear();
            _states.Clear();
            ExitMachineState();
            _machineState = null;
            _machineEntered = false;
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

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            return Behaviours().OfType<T>().ToArray();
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
            ExitMachineState();
            _machineState = state;
            int full = StringToHash(state.name.Contains(".") ? state.name : "Base Layer." + state.name);
            int shortName = StringToHash(state.name.Substring(state.name.LastIndexOf('.') + 1));
            AnimatorStateInfo info = new AnimatorStateInfo(full, shortName, 0f, speed);
            _states[0] = info;
            _machineEntered = true;
            foreach (StateMachineBehaviour b in StateBehaviours(state))
            {
                b.OnStateEnter(this, info, 0);
            }
        }

        void Step(float deltaTime)
        {
            if (_controller == null || _controller.states.Count == 0)
            {
                return;
            }
            if (_machineState == null)
            {
                EnterMachineState(_controller.states[0]);
            }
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
        readonly int _shortNameHash;
        readonly float _normalizedTime;
        readonly float _speed;

        internal AnimatorStateInfo(int fullPathHash, int shortNameHash, float normalizedTime, float speed)
        {
            _fullPathHash = fullPathHash;
            _shortNameHash = shortNameHash;
            _normalizedTime = normalizedTime;
            _speed = speed;
        }

        public int fullPathHash
        {
            get { return _fullPathHash; }
        }

        public int nameHash
        {
            get { return _fullPathHash; }
        }

        public int shortNameHash
        {
            get { return _shortNameHash; }
        }

        public float normalizedTime
        {
            get { return _normalizedTime; }
        }

        public float length
        {
            get { return 1f; }
        }

        public float speed
        {
            get { return _speed; }
        }

        public float speedMultiplier
        {
            get { return 1f; }
        }

        public int tagHash
        {
            get { return 0; }
        }

        public bool loop
        {
            get { return false; }
        }

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == _fullPathHash || hash == _shortNameHash;
        }

        public bool IsTag(string tag)
        {
            return false;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            foreach (string message in new[] { "Awake", "OnEnable" })
            {
                type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(so, null);
            }
            return so;
        }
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

        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
        {
        }

        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash)
        {
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public List<AnimatorControllerState> states = new List<AnimatorControllerState>();
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();

        public AnimationClip[] animationClips
        {
            get { return new AnimationClip[0]; }
        }

        internal AnimatorControllerState FindState(int fullPathHash, int shortNameHash)
        {
            foreach (AnimatorControllerState s in states)
            {
                string full = s.name.Contains(".") ? s.name : "Base Layer." + s.name;
                if (Animator.StringToHash(full) == fullPathHash || Animator.StringToHash(s.name) == shortNameHash)
                {
                    return s;
                }
            }
            return null;
        }
    }

    [Serializable]
    public class AnimatorControllerState
    {
        public string name = "";
        public string trigger = "";
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
    }

    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 30f;
    }

    public enum AnimatorCullingMode
    {
        AlwaysAnimate,
        CullUpdateTransforms,
        CullCompletely
    }

    public enum AnimatorUpdateMode
    {
        Normal,
        AnimatePhysics,
        UnscaledTime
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
