using UnityEngine;

// SpawnerZombiePivotTarget의 user control 부분만 따서 가벼운 버전으로 만든 클래스.
// MonoBehaviour 말고는 특별한 역할 없음. PropItem 등이 컨트롤 원할 때 그냥 여기에 row를 추가시킴.
public class SpawnerProp : MonoBehaviour {
}
