/*
 * Hands its object to GameMgr's reuseMgr after a delay; a new DisuseAfter call cancels the pending
 * one.
 */
using System.Collections;
using UnityEngine;

public class ParticleDisuser : MonoBehaviour
{
    public void DisuseAfter(float duration)
    {
        StopAllCoroutines();
        StartCoroutine(Disuse(duration));
    }

    IEnumerator Disuse(float duration)
    {
        yield return new WaitForSeconds(duration);
        Singleton<GameMgr>.Instance.reuseMgr.Disuse(gameObject);
    }
}
