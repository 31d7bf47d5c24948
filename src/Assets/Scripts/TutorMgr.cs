/*
 * Holds the active tutorial steps and polls them every half second, removing each one after it
 * reports itself finished, until none remain.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using fastJSON;

public class TutorMgr : MonoBehaviour
{
    private List<Tutor> tutors;
    private Coroutine   coroutine;

    public UITutorKit kit;

    private void OnEnable()
    {
        coroutine = StartCoroutine(UpdateTutorCoroutine());
    }

    public void Ready(UITutorKit thatKit, List<Tutor> thatTutors)
    {
        kit = thatKit;
        // The list is kept by reference, so the removals in the coroutine also shrink the caller's
        // list.
        tutors = thatTutors;

        for (int i = 0; i < tutors.Count; i++)
        {
            var tutor = tutors[i];
            // The manager must be set before Ready, since Ready reads tutorMgr.kit.
            tutor.SetTutorMgr(this);
            tutor.Ready();
            
            Singleton<GameMgr>.Instance.savedData.TryTutorial(tutor.tutorData.tutorID);
        }

        // Restarting replaces the coroutine begun in OnEnable, which ends at once if no tutors
        // were set yet.
        if(null != coroutine){
            StopCoroutine(coroutine);
        }
        
        coroutine = StartCoroutine(UpdateTutorCoroutine());
    }

    IEnumerator UpdateTutorCoroutine()
    {
        if(null == tutors || 0 == tutors.Count){
            yield break;
        }
        
        do
        {
            yield return new WaitForSeconds(0.5f);
            
            for (int i = 0; i < tutors.Count; )
            {
                Tutor tutor = tutors[i];
                if (false == tutor.HasStatus(TutorStatus.eTutorFinish)) // 완료된 상태가 아니면
                {
                    tutor.Update();
                    i++;
                }
                else // 완료 처리가 되었으면 다음 틱부터는 건너 뛴다.
                {
                    // i is not advanced after RemoveAt, because the next tutor has moved into slot
                    // i.
                    tutors.RemoveAt(i);
                }
            }
        } while (0 < tutors.Count);
    }
}
