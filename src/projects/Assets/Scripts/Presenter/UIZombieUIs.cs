/*
 * Pools the zombie health bars. When the debug flag is set, BindingHP assigns a bar to each
 * awakened zombie. Any inactive bar is treated as free. A bar becomes free again when it hides
 * itself on death.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIZombieUIs : MonoBehaviour
{
    public GameObject goZombieHPBar = null;

    public List<GameObject> zombieHPBars = new List<GameObject>();

    void Awake()
    {
        // The template is hidden and joins the pool as its first free bar.
        goZombieHPBar.SetActive( false );
        zombieHPBars.Add( goZombieHPBar );
    }

    public void OnWakeUpZombie( ZombiePropertyCache zpc )
    {
        BindingHP( zpc );
    }
    
    public void BindingHP( ZombiePropertyCache zpc )
    {
        if ( false == Singleton<GameMgr>.Instance.dataMgr.conf.isDebugZombieHP )
        {
            return;
        }

        GameObject goZombieHPBar = null;
        // The first inactive bar found is reused.
        for ( int i = 0; i < zombieHPBars.Count; i++ )
        {
            if ( false == zombieHPBars[ i ].activeSelf )
            {
                goZombieHPBar = zombieHPBars[ i ];
                break;
            }
        }

        if ( null == goZombieHPBar )
        {
            // When every bar is busy, the template is cloned under this object; Bind then
            // activates the clone.
            goZombieHPBar = NGUITools.AddChild( this.gameObject, this.goZombieHPBar );
            zombieHPBars.Add( goZombieHPBar );
        }

        UIZombieHPBar zombieHPBar = goZombieHPBar.GetComponent<UIZombieHPBar>();
        zombieHPBar.Bind( zpc );
    }
}
