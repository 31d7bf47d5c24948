using UnityEngine;

public class UIHeroSummary : MonoBehaviour
{
    public GameObject prefabSummaryHero;
    public Transform trSpawnPoint;
    
    private GameObject goSummaryHero;

    void OnEnable()
    {
        if ( null == Singleton<GameMgr>.Instance.dataMgr ) {
            return;
        }
        
        if ( null == goSummaryHero ) {
            goSummaryHero = Instantiate(prefabSummaryHero) as GameObject;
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

            HeroPropertyCache fac = goSummaryHero.GetComponent<HeroPropertyCache>();
            fac.motor.enabled = false;
            fac.keyCommander.enabled = false;
            fac.colliderLanding.gameObject.SetActive(false);
            fac.colliderDamage.gameObject.SetActive(false);
            fac.skillCommander.gameObject.SetActive(false);
            fac.meleeWpn.gameObject.SetActive(false);
            fac.holster.gameObject.SetActive(false);
            fac.efx.gameObject.SetActive(false);
            
            HeroSummary summaryHero = goSummaryHero.AddComponent<HeroSummary>();
            summaryHero.Ready(fac);
        }
    }
}
