/*
 * Keeps this rig on a followed transform and shakes an instantiated focus child on request. Focus
 * destroys any earlier focus, snaps to the target and instantiates the prefab under the rig.
 * DoAction looks up a shake setting by action type.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class CameraMgr : MonoBehaviour
{
    public List<CameraActionParam> actionParams = new List<CameraActionParam>();

    GameObject _goFocus;
    Transform _followTarget;

    public void Focus(GameObject focusPrefab, Transform followTarget)
    {
        if (null != _goFocus)
        {
            Destroy(_goFocus);
        }

        _followTarget = followTarget;
        if (null != _followTarget)
        {
            transform.position = _followTarget.position;
        }

        _goFocus = Instantiate(focusPrefab, transform);
        _goFocus.name = focusPrefab.name;
    }

    void LateUpdate()
    {
        if (null == _followTarget)
        {
            return;
        }

        transform.position = _followTarget.position;
    }

    public void DoAction(GameEnums actionType)
    {
        if (null == _goFocus)
        {
            return;
        }

        CameraActionParam actionParam = actionParams.Find(param => actionType == GameEnumUtil.StringToEnum(param.gameEnums));
        if (null == actionParam)
        {
            return;
        }

        // Completing any running shake first stops shakes from stacking and returns the child to
        // its rest position before the new shake starts.
        _goFocus.transform.DOKill(true);
        _goFocus.transform.DOShakePosition(actionParam.duration, actionParam.endVal.magnitude, 10, 90f);
    }
}
