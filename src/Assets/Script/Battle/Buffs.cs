/*
 * Defines the hero's buffs and a factory that builds them from saved upgrade levels.
 * BuffFactory.Create reads the saved level of the matching use-item ability from GameMgr, fetches
 * that level's data from the data manager, and wraps its values in a buff. CreateByGameEnums first
 * maps a drop or boost enum to a buff type. The timed buffs (power skull and invincibility) report
 * disposable, count their own elapsed time in Update and clear enable when the duration runs out.
 * Overlap lets a fresh copy of the same buff restart an existing one, while the gear, magazine and
 * extra-HP buffs only carry a value.
 */
using UnityEngine;
using System.Collections;

public class BuffPowerSkull : Buff
{
	public BuffPowerSkull( float thatActiveTime , float thatAtkRate )
	{
		e		= HeroBuffTypes.ePowerSkull;
		enable	= true;
		activeTime	= thatActiveTime;
		addedAtkRate	= thatAtkRate;
	}

	public float	activeTime	{ get; private set; }
	public float	elapsedTime	{ get; private set; }
	/// <summary>
	/// Fraction of the duration still left: with activeTime 10 and elapsedTime 2.5 this gives 1 -
	/// 0.25 = 0.75.
	/// </summary>
	public float	leftRate	{	get { return 1.0f - (elapsedTime/activeTime); }	}

	public float	addedAtkRate{ get; private set; }
	public override bool disposable	{ get { return true; } }
	public override void Apply( HeroPropertyCache hpc )
	{
		hpc.efx.OnEffectPowerSkull();
	}
	public override void Update( float deltaTime )
	{
		// Time keeps accumulating even after the buff is disabled. OnChanged fires on every frame
		// while the buff is enabled, including the frame on which the duration is reached.
		elapsedTime	+= deltaTime;

		if( enable )
		{
			OnChanged();
		
			if( activeTime <= elapsedTime )
			{
				enable	= false;
			}
		}
	}
	public override void Overlap( Buff thatBuff )
	{
		// Only another power skull refreshes this one, and any other buff type is ignored. The
		// incoming duration, enable flag and attack rate replace the current ones, and the timer
		// restarts from zero.
		var inBuff	= thatBuff as BuffPowerSkull;
		if( null == inBuff )			return;

		activeTime	= inBuff.activeTime;
		enable		= thatBuff.enable;
		elapsedTime	= 0.0f;
		addedAtkRate= inBuff.addedAtkRate;
	}
}

public class BuffGear : Buff
{
	private float _rate;
	public BuffGear( float thatRate )
	{
		e	= HeroBuffTypes.eGear;
		_rate = thatRate;
		enable	= true;
	}

	public float	rate{ get { return _rate; } }
}

public class BuffMagazine : Buff
{
	public BuffMagazine( float thatRate )
	{
		e		= HeroBuffTypes.eExMagazine;
		enable	= true;
		rate	= thatRate;
	}

	public float rate{ get; private set; }
}

public class BuffExHP : Buff
{
	public BuffExHP( int thatAddedHealth )
	{
		e		= HeroBuffTypes.eExHP;
		enable	= true;
		addedHealth	= thatAddedHealth;
	}

	public int addedHealth{ get; private set; }
}

public class BuffInvincible : Buff
{
	/// <summary>
	/// Captured in Apply and used by Update and Overlap, so Apply has to run before either of them.
	/// </summary>
	HeroPropertyCache	_hpc;
	private UnityEngine.Coroutine _coroutine;

	public BuffInvincible( HeroBuffTypes buffType, float thatDuration, bool thatIsBlink )
	{
		e			= buffType;
		elapsedTime	= 0f;
		duration	= thatDuration;
		isBlink		= thatIsBlink;
		enable		= true;
	}

	public bool	isBlink	{ get; private set; }
	public float	duration	{ get; private set; }
	public override bool disposable	{ get { return true; } }
	public float	elapsedTime	{ get; private set; }
	public override void Apply( HeroPropertyCache hpc )
	{
		_hpc		= hpc;

		_hpc.health.Invincible();

		// Blinking runs as a coroutine on the hero's MonoBehaviour, and the handle is kept so that
		// Overlap can stop and restart it.
		if( isBlink )
		{
			_coroutine	= hpc.StartCoroutine( During( _hpc ) );
		}
	}
	public override void Overlap( Buff thatBuff )
	{
		var inBuff	= thatBuff as BuffInvincible;

		// Reapplying resets the timer and takes the new duration and blink flag. The blink
		// coroutine is restarted only if Apply had already started one and the new buff also
		// blinks.
		elapsedTime	= 0f;
		duration	= inBuff.duration;
		isBlink		= inBuff.isBlink;

		if( isBlink && null != _coroutine )
		{
			_hpc.StopCoroutine( _coroutine );
			_coroutine	= _hpc.StartCoroutine( During( _hpc ) );
		}
	}
	public override void Update( float deltaTime )
	{
		elapsedTime	+= deltaTime;

		if( enable && duration <= elapsedTime )
		{
			// The enable guard makes NoInvincible run once per expiry. The renderer is forced
			// visible only when health reports it is no longer invincible, this buff blinks, and
			// the renderer is currently hidden.
			enable	= false;

			_hpc.health.NoInvincible();

			if( false == _hpc.health.isInvincible && isBlink && false == _hpc.mr.enabled )
			{
				_hpc.mr.enabled	= true;
			}
		}
	}

	private IEnumerator During( HeroPropertyCache hpc ) 
	{
		// Runs twelve hide/show cycles with each half lasting duration/24, so the blinking spans
		// the whole duration; with 3 seconds, each half lasts 0.125 s.
		int maxCount	= 12;
		for( int i = 0; i < maxCount; ++i )
		{
			hpc.mr.enabled	= false;
			yield return new WaitForSeconds( duration/(maxCount*2) );

			hpc.mr.enabled	= true;
			yield return new WaitForSeconds( duration/(maxCount*2) );
		}
	}
}

public class BuffFactory
{
	public static Buff CreateByGameEnums( GameEnums thatE )
	{
		// Drop and boost enums map to buff types. Any other value becomes Create(eNone), which
		// matches no case and returns null.
		switch( thatE )
		{
			case GameEnums.eBoostExHP		: return Create( HeroBuffTypes.eExHP );
			case GameEnums.eBoostExGear		: return Create( HeroBuffTypes.eGear );
			case GameEnums.eBoostExMagazine	: return Create( HeroBuffTypes.eExMagazine );
			case GameEnums.eDropDamageUp	: return Create( HeroBuffTypes.ePowerSkull );
		}

		return Create( HeroBuffTypes.eNone );
	}

	public static Buff Create( HeroBuffTypes thatE )
	{
		Buff	reVal = null;

		switch( thatE )
		{
			case HeroBuffTypes.ePowerSkull		:	
				// Each item buff reads the player's saved level for its ability and then that
				// level's data. If the data lookup returns null, no buff is built and null is
				// returned.
				int powerSkullLv	= Singleton<GameMgr>.Instance.savedData.GetLvAtAbilUseItem( GameEnums.eAbilUseItemDamageUp );
				var powerSkullData	= Singleton<GameMgr>.Instance.dataMgr.GetItemLvData<ItemLvDamageUp>( GameEnums.eAbilUseItemDamageUp, powerSkullLv );
				if( null !=  powerSkullData )
				{
					reVal	= new BuffPowerSkull( powerSkullData.duration, powerSkullData.atkRate );
				}
				break;

			case HeroBuffTypes.eGear			:
				int exGearLv	= Singleton<GameMgr>.Instance.savedData.GetLvAtAbilUseItem( GameEnums.eAbilUseItemExGrear );
				var exGearData	= Singleton<GameMgr>.Instance.dataMgr.GetItemLvData<ItemLvGear>( GameEnums.eAbilUseItemExGrear, exGearLv );
				if( null !=  exGearData )
				{
					reVal	= new BuffGear( exGearData.rate );

					// The gear, magazine and HP buffs log a StageStats event with the current
					// stage ID and the item level; the power skull logs nothing.
					Singleton<GameMgr>.Instance.gaMgr.LogEvent(  "StageStats"
																, "BoostUseArmor"
																, Singleton<GameMgr>.Instance.savedData.currentStageID.ToString()
																, exGearLv
																);

				}
				break;

			case HeroBuffTypes.eExMagazine	:
				int exMagLv	= Singleton<GameMgr>.Instance.savedData.GetLvAtAbilUseItem( GameEnums.eAbilUseItemExMagzine );
				var exMagData	= Singleton<GameMgr>.Instance.dataMgr.GetItemLvData<ItemLvExMagazine>( GameEnums.eAbilUseItemExMagzine, exMagLv );
				if( null !=  exMagData )
				{
					reVal	= new BuffMagazine( exMagData.rate );

					Singleton<GameMgr>.Instance.gaMgr.LogEvent(  "StageStats"
																, "BoostUseAmmo"
																, Singleton<GameMgr>.Instance.savedData.currentStageID.ToString()
																, exMagLv
																);

				}
				break;

			case HeroBuffTypes.eExHP		:
				int exHpLv	= Singleton<GameMgr>.Instance.savedData.GetLvAtAbilUseItem( GameEnums.eAbilUseItemExHealth );
				var exHpData	= Singleton<GameMgr>.Instance.dataMgr.GetItemLvData<ItemLvExHP>( GameEnums.eAbilUseItemExHealth, exHpLv );
				if( null !=  exHpData )
				{
					reVal	= new BuffExHP( exHpData.health );
					Singleton<GameMgr>.Instance.gaMgr.LogEvent(  "StageStats"
																, "BoostUseHealth"
																, Singleton<GameMgr>.Instance.savedData.currentStageID.ToString()
																, exHpLv
																);

				}
				break;

			case HeroBuffTypes.eInvincibleForRevival	:
				// Invincibility buffs use fixed durations: 3 s with blinking after revival, 10 s
				// for ending and 2 s for grenades, and neither of the last two blinks.
				reVal	= new BuffInvincible( HeroBuffTypes.eInvincibleForRevival, 3.0f, true );
				break;

			case HeroBuffTypes.eInvincibleForEnding		:
				reVal	= new BuffInvincible( HeroBuffTypes.eInvincibleForEnding, 10.0f, false );
				break;

			case HeroBuffTypes.eInvincibleForGrenade	:
				reVal	= new BuffInvincible( HeroBuffTypes.eInvincibleForGrenade, 2.0f, false );
				break;
		}

		return reVal;
	}
}
