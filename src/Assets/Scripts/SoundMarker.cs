using UnityEngine;

// 복제된 특정 게임오브젝트에 붙여서 쓰는 사운드 마커
// 이 마커를 가진 GO는 복제된 것이기 때문에
// 파괴될 수 있다는 가능성을 전제로 한다.
public class SoundMarker : MonoBehaviour {
    int _ownerID;

    /// <summary>
    /// True only for the GameObject whose instance ID was passed to SetOwner; null is never a
    /// match.
    /// </summary>
    public bool IsMine(GameObject go) {
        if ((null != go) &&
            (this._ownerID == go.GetInstanceID())) {
            return true;
        }
        return false;
    }

    public void SetOwner(int ownerID) {
        this._ownerID = ownerID;
    }
}
