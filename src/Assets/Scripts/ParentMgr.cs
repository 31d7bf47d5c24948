using UnityEngine;

/// <summary>
/// Creates the runtime parents for spawned zombies, bullets and other objects.
/// </summary>
public class ParentMgr : MonoBehaviour {
    //룰 스피드가 어마어마해서 씬에 배치해놓으면 뭔가 이상한 현상이 있음...!(유닛들이 수십미터씩 날라가는 등...)
    //우선은 여기서 미리 해놓고 나중에 여유되면 구조 개선하기로 한다.
    public Transform zombieParent { get; private set; }
    public Transform bulletParent { get; private set; }
    public Transform etcParent { get; private set; }

    public event System.Action<ThrowerProjectile> onCreateThrowProjectile = delegate(ThrowerProjectile a) { };
    public void OnCreateThrowProjectile(ThrowerProjectile throwProjectile) {
        if (null != onCreateThrowProjectile) {
            onCreateThrowProjectile(throwProjectile);
        }
    }

    public void Ready() {
        //Parent들은 트랜스폼이 정상이어야됨. 안그러면 계산이 이상할 수 있음...
        zombieParent = CreateParentTransform(transform, "ZombieParent");
        if (null != zombieParent) {
            // Kinematic with no gravity, so physics never moves the parent itself.
            Rigidbody zombieParentRigidbody = zombieParent.gameObject.AddComponent<Rigidbody>();
            zombieParentRigidbody.useGravity = false;
            zombieParentRigidbody.isKinematic = true;
        }

        bulletParent = CreateParentTransform(transform, "BulletParent");
        if (null != bulletParent) {
            Rigidbody bulletParentRigidbody = bulletParent.gameObject.AddComponent<Rigidbody>();
            bulletParentRigidbody.useGravity = false;
            bulletParentRigidbody.isKinematic = true;
        }

        //이펙트/연기총알은 여기 넣어놓자... 뭔가 BulletParent가 엄청나게 비대해져버린다.. ㅠ 안 좋음..!
        etcParent = CreateParentTransform(transform, "EtcParent");
    }

    private static Transform CreateParentTransform(Transform parent, string parentName) {
        // Finds any object with this name in the scene and reuses it without reparenting. Only
        // newly created ones go under this transform.
        GameObject parentGameObject = GameObject.Find(parentName);
        if (null == parentGameObject) {
            parentGameObject = new GameObject(parentName);
            parentGameObject.transform.SetParent(parent);
        }
        return parentGameObject.transform;
    }
}
