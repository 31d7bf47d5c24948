/*
 * Plays the assigned clip when this shell hits an object tagged Terrain; other collisions and a
 * missing clip play nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class ShellSound : MonoBehaviour
{
    public AudioClip audioShell;

    private void OnCollisionEnter(Collision c)
    {
        if (null != audioShell)
        {
            if (c.transform.CompareTag("Terrain"))
            {
                SoundMarker smarker = Singleton<GameMgr>.Instance.soundMgr.FindSource(audioShell);
                SoundMgr.PlaySound(gameObject, smarker, true);
            }

        }
    }
}
