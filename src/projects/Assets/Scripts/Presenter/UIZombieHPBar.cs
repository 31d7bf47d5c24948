/*
 * A floating health bar and label for one zombie. The bar is reused from a pool. Bind detaches the
 * bar from any earlier zombie, resets it, shows it and subscribes to the new zombie's damage and
 * death events. LateUpdate keeps the bar over the zombie's head. Death or fatal damage hides the
 * bar, which frees it for the pool to reuse.
 */
using UnityEngine;

public class UIZombieHPBar : MonoBehaviour {

    ZombiePropertyCache zpc;
    public Transform trPivot;
    public UIProgressBar barHP;
    public UILabel labelHP;

    public void Bind(ZombiePropertyCache thatZpc)
    {
        // Unsubscribing first stops a reused bar from reacting to its previous zombie.
        if (null != zpc)
        {
            zpc.onDamage -= OnDamaged;
            zpc.onDie -= OnDied;
        }
        zpc = thatZpc;
        trPivot = zpc.boneHeadTr;

        // The bar shows full until the first damage event, while the label shows the actual
        // values.
        barHP.value = 1f;
        this.gameObject.SetActive( true );

        transform.position = GHelper.ConvertWorldPointToUIWorldPoint(trPivot.position);
        labelHP.text = GHelper.TryStringFormat("{0}/{1}", zpc.health.healthAmt, zpc.health.maxHealthAmt);

        zpc.onDamage += OnDamaged;
        zpc.onDie += OnDied;
    }

    public void OnDamaged(ZombiePropertyCache zpc)
    {
        if ( zpc.health.IsDead() )
        {
            if ( this.gameObject.activeSelf )
            {
                this.gameObject.SetActive(false);
            }
        }
        else
        {
            // Example: 30 of 120 health gives 0.25.
            barHP.value = zpc.health.healthAmt / (float)zpc.health.maxHealthAmt;
            labelHP.text = GHelper.TryStringFormat("{0}/{1}", zpc.health.healthAmt, zpc.health.maxHealthAmt);
        }
    }

    void LateUpdate()
    {
        if ( null == barHP || zpc.health.IsDead() )
        {
            return;
        }

        transform.position = GHelper.ConvertWorldPointToUIWorldPoint(trPivot.position);
    }

    public void OnDied(ZombiePropertyCache zpc)
    {
        this.gameObject.SetActive( false );
    }
}
