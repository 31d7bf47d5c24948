/*
 * On first enable, spawns a display-only copy of the hero prefab under this object at the spawn
 * point's placement. It passes the copy's transform to a parent SpinWithMouse so the copy can be
 * rotated, strips its gameplay parts, and attaches HeroSummary.
 */
using UnityEngine;

public class UIHeroSummary : MonoBehaviour
{
    public GameObject prefabSummaryHero;
    public Transform trSpawnPoint;
    
    private GameObject goSummaryHero;

    void OnEnable()
    {
        // Without a loaded data manager nothing is spawned, and the next enable tries again.
        if ( null == Singleton<GameMgr>.Instance.dataMgr ) {
            return;
        }
        
        // Created once and kept, so later enables skip all of this.
        if ( null == goSummaryHero ) {
            goSummaryHero = Instantiate(prefabSummaryHero);
            goSummaryHero.transform.SetParent(transform);
            goSummaryHero.transform.position = trSpawnPoint.position;
            goSummaryHero.transform.localRotation = trSpawnPoint.localRotation;
            goSummaryHero.transform.localScale = trSpawnPoint.localScale;
            if ( ! goSummaryHero.activeSelf ) {
                goSummaryHero.SetActive(true);
            }

            SpinWithMouse mouseSpinner = GetComponentInParent<SpinWithMouse>();
            if ( null != mouseSpinner ) {
                mouseSpinner.target = goSummaryHero.transform;
            }

            HeroPropertyCache hpc = goSummaryHero.GetComponent<HeroPropertyCache>();
            // Movement, input, colliders, skills, weapons, holster and effects are switched off so
            // the copy only poses. HeroSummary is then readied with the same property cache.
            hpc.motor.enabled = false;
            hpc.keyCommander.enabled = false;
            hpc.colliderLanding.gameObject.SetActive(false);
            hpc.colliderDamage.gameObject.SetActive(false);
            hpc.skillCommander.gameObject.SetActive(false);
            hpc.meleeWpn.gameObject.SetActive(false);
            hpc.holster.gameObject.SetActive(false);
            hpc.efx.gameObject.SetActive(false);
            
            HeroSummary summaryHero = goSummaryHero.AddComponent<HeroSummary>();
            summaryHero.Ready(hpc);
        }
    }
}
