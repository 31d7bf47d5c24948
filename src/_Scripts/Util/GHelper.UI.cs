/*
 * Helpers for the NGUI interface: replaying tweeners, relabeling a tree for a new language,
 * mapping world points into UI space and reading weapon statistics. GetMinMaxOfRangeWeapon reads a
 * named field by reflection across every ranged weapon item in the data packs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

public static partial class GHelper
{
    public static void BeginUITweener(this GameObject go)
    {
        foreach (UITweener tweener in go.GetComponents<UITweener>())
        {
            tweener.ResetToBeginning();
            tweener.PlayForward();
        }
    }

    public static IEnumerator ChangeLanguage(Transform root)
    {
        DataMgr dataMgr = Singleton<GameMgr>.Instance.dataMgr;
        foreach (UILabel label in root.GetComponentsInChildren<UILabel>(true))
        {
            string text = dataMgr.GetLangWithOutLog(label.name);
            // Text equal to the label's name counts as no entry, and the label keeps its current
            // text.
            if (text != label.name)
            {
                label.text = text;
            }
        }

        // Waits one frame after relabeling, then broadcasts OnChangedLang to the tree.
        yield return null;

        root.BroadcastMessage("OnChangedLang", null, SendMessageOptions.DontRequireReceiver);
    }

    public static Vector3 ConvertWorldPointToUIWorldPoint(this Vector3 worldPoint)
    {
        Vector3 screenPoint = Camera.main.WorldToScreenPoint(worldPoint);
        Vector3 uiPoint = UICamera.mainCamera.ScreenToWorldPoint(screenPoint);
        // Goes through the main camera's screen space, then the UI camera; z is flattened to 0.
        uiPoint.z = 0f;
        return uiPoint;
    }

    public static int CountATKPerFire(WeaponRangeData weaponData)
    {
        // A burst of 0 counts as 1, so 3 bullets give 3 with burst 0 and 12 with burst 4.
        return weaponData.bullet * Mathf.Max(1, weaponData.burst);
    }

    public static T GetMinMaxOfRangeWeapon<T>(string fieldName, bool isMax)
    {
        FieldInfo field = typeof(WeaponRangeData).GetField(fieldName);
        Comparer<T> comparer = Comparer<T>.Default;
        bool hasValue = false;
        T result = default(T);

        Singleton<GameMgr>.Instance.dataMgr.ForEachItemPack(delegate(ItemData itemData)
        {
            WeaponRangeData weaponData = itemData as WeaponRangeData;
            if (null == weaponData)
            {
                return;
            }

            T value = (T)field.GetValue(weaponData);
            int compared = comparer.Compare(value, result);
            // The first weapon seeds the result. With no ranged weapons default(T) is returned,
            // and an unknown field name fails at the first weapon.
            if (false == hasValue || (isMax ? 0 < compared : 0 > compared))
            {
                result = value;
                hasValue = true;
            }
        });

        return result;
    }

    public static CoroutineController StartCoroutineEx(this MonoBehaviour owner, IEnumerator routine)
    {
        CoroutineController controller = new CoroutineController(owner, routine);
        controller.Start();
        return controller;
    }
}
