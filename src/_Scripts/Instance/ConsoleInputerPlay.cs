/*
 * Forwards keyboard presses and releases to the hero's key commander as virtual key states each
 * frame. Nothing is sent until Ready has cached the hero property cache from GameMgr.
 */
using UnityEngine;

public class ConsoleInputerPlay : MonoBehaviour
{
    static readonly KeyCode[] keys =
    {
        KeyCode.LeftArrow,
        KeyCode.RightArrow,
        KeyCode.Space,
        KeyCode.K,
        KeyCode.UpArrow,
        KeyCode.R,
        KeyCode.Tab,
        KeyCode.G
    };

    /// <summary>
    /// Paired with keys by index, so both arrays must keep the same length and order.
    /// </summary>
    static readonly VKCode[] vks =
    {
        VKCode.eVKMoveLeft,
        VKCode.eVKMoveRight,
        VKCode.eVKShot,
        VKCode.eVKKick,
        VKCode.eVKJump,
        VKCode.eVKReload,
        VKCode.eVKSwap,
        VKCode.eVKGrenade
    };

    HeroPropertyCache _hpc;

    public void Ready()
    {
        _hpc = Singleton<GameMgr>.Instance.heroPropertyCache;
    }

    void Update()
    {
        if (null == _hpc)
        {
            return;
        }

        for (int i = 0; i < keys.Length; ++i)
        {
            if (Input.GetKeyDown(keys[i]))
            {
                _hpc.keyCommander.Polling(vks[i], VKState.eKeyStateDown);
            }

            if (Input.GetKeyUp(keys[i]))
            {
                _hpc.keyCommander.Polling(vks[i], VKState.eKeyStateUp);
            }
        }
    }
}
