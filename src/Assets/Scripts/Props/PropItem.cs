/*
 * Base behaviour for pickup props: when a player or bike collider enters the trigger and the hero
 * exists, it plays the pickup sound and effect, then calls the overridable ApplyPropItem that
 * subclasses fill in. The static Apply helpers carry out each effect on the hero, and some are
 * shared by several subclasses. onInactive fires whenever the object is disabled, so listeners
 * learn when an item goes away.
 */
using UnityEngine;

public class PropItem : MonoBehaviour
{
	/// <summary>
	/// Starts with an empty delegate, so raising it needs no subscriber; listeners receive the
	/// disabled item.
	/// </summary>
	public event System.Action<PropItem> onInactive = delegate {};
	public bool isPickable { get; private set; }
	public AudioClip _audioAcq;
	public GameObject prefabTakeEffect;

	/// <summary>
	/// Marks the item pickable, then runs the subclass's own setup hook.
	/// </summary>
	public void Ready()
	{
		isPickable = true;
		ReadyOnChild ();
	}

	public void SetPickable(bool flag)
	{
		isPickable = flag;
	}

	void OnDisable()
	{
		if (onInactive != null)
		{
			onInactive(this);
		}
	}

	protected virtual void ReadyOnChild () {}
	
	void OnTriggerEnter(Collider c)
	{
		if (c.CompareTag ("PlayerExistence") || c.CompareTag("Bike"))
		{
			// Pickup is ignored until the hero's property cache exists, since the Apply helpers
			// act through it.
			if (null != Singleton<GameMgr>.Instance.heroPropertyCache)
			{
				if (null != _audioAcq)
				{
					SoundMarker sm = Singleton<GameMgr>.Instance.soundMgr.FindSource(_audioAcq);
					SoundMgr.PlaySound (gameObject, sm, true);
				}

                if (null != prefabTakeEffect)
                {
                    // The effect is taken from the reuse pool at the item's position and played
                    // under the shared etcParent.
                    GameObject effect = Singleton<GameMgr>.Instance.reuseMgr.Use(prefabTakeEffect, transform.position, Quaternion.identity);
                    GHelper.PlayByParticleSystem(effect, Singleton<GameMgr>.Instance.parentMgr.etcParent);
                }

                ApplyPropItem();
			}
		}
	}
	
	public virtual void ApplyPropItem(){}

	public static void ApplyPropItemDamage()
	{
		Buff buff = BuffFactory.CreateByGameEnums(GameEnums.eDropDamageUp);

		if (buff != null)
		{
			Singleton<GameMgr>.Instance.heroPropertyCache.heroBuff.ApplyBuff(buff);
		}
	}

	public static void ApplyPropItemHealthLarge()
	{
		int itemLevel = Singleton<GameMgr> .Instance.savedData.GetLvAtAbilUseItem (GameEnums.eAbilUseItemHealth);
		ItemLvHealth data = Singleton<GameMgr>.Instance.dataMgr.GetItemLvData<ItemLvHealth>(GameEnums.eAbilUseItemHealth, itemLevel);

		if (null != data)
		{
			HeroPropertyCache pc = Singleton<GameMgr>.Instance.heroPropertyCache;
			// Heals a fraction of max health rounded up: with maxHealthAmt 150 and largeRate 0.25,
			// 37.5 becomes 38.
			pc.health.Heal(Mathf.CeilToInt(pc.health.maxHealthAmt * data.largeRate));
		}
	}

	public static void ApplyPropItemHealthSmall()
	{
		int itemLevel = Singleton<GameMgr> .Instance.savedData.GetLvAtAbilUseItem (GameEnums.eAbilUseItemHealth);
		ItemLvHealth data = Singleton<GameMgr>.Instance.dataMgr.GetItemLvData<ItemLvHealth>(GameEnums.eAbilUseItemHealth, itemLevel);

		if (null != data)
		{
			Singleton<GameMgr>.Instance.heroPropertyCache.health.Heal(Mathf.CeilToInt(data.small));
		}
	}

	public static void ApplyPropItemMagazineRate()
	{
		HeroPropertyCache pc = Singleton<GameMgr>.Instance.heroPropertyCache;
		
		int itemLevel = Singleton<GameMgr> .Instance.savedData.GetLvAtAbilUseItem (GameEnums.eAbilUseItemMagazineRate);
		ItemLvMagazineRate data = Singleton<GameMgr>.Instance.dataMgr.GetItemLvData<ItemLvMagazineRate>(GameEnums.eAbilUseItemMagazineRate, itemLevel);

		pc.holster.LoadByRate(data.magRate, false);
	}

	public static void ApplyPropItemMoney(int softCurrency)
	{
		Singleton<GameMgr>.Instance.resultMgr.EarnSoftCurrency(softCurrency);
	}
}
