/*
 * Turns virtual-key events into hero actions. Polling queues events, and Update drains them
 * through CountVKSign. CountVKSign records each key's state, logs key-downs in a 20-slot ring and
 * matches registered key sequences against that ring. A matched skill goes to the hero behaviour;
 * if it is refused, it is parked in a 5-slot reserve ring and retried until it expires. After the
 * events, CheckKeyState moves each key's raw state into its per-frame state, and CheckETCCommand
 * reads that state to drive walking and fire release.
 */
using UnityEngine;
using System.Collections.Generic;

public class KeyCommander : MonoBehaviour
{
	HeroPropertyCache _hpc = null;

	/// <summary>
	/// Filled by Polling between frames; Update drains it in arrival order, then clears it.
	/// </summary>
	List<VKEvent> _vkEvents = new List<VKEvent>();
	/// <summary>
	/// Indexed by (int)VKCode: cur holds the last raw event state, and prev holds the state
	/// CheckKeyState derives for each frame.
	/// </summary>
	VKInfo[] _curVKInfo = new VKInfo[(int)VKCode.eVK_Count];
	VKInfo[] _prevVKInfo = new VKInfo[(int)VKCode.eVK_Count];
	/// <summary>
	/// Ring of recent key-downs. _vkBufferWriteIndex points at the slot of the current key-down
	/// until CountVKSign advances it, so matching reads backwards from that slot.
	/// </summary>
	VKBuffer[] _vkBuffer = new VKBuffer[20];

	int _vkBufferWriteIndex = 0;
	/// <summary>
	/// Age in seconds after which a reserved command is dropped; Awake replaces it from config.
	/// </summary>
	float _expirationTime = 0.2f;

	Dictionary<HeroSkill, VKCommand> _regCommands = new Dictionary<HeroSkill, VKCommand>();

	int _rReserveIndex = 0;
	int _wReserveIndex = 0;
	/// <summary>
	/// Ring of refused commands awaiting retry. Read == write means empty, so only four pending
	/// entries can be told apart before the write index meets the read index.
	/// </summary>
	ReserveCommand[] _reserveCommands = new ReserveCommand[5];

	/// <summary>
	/// Set by a successful fire press and cleared by CheckETCCommand; while it is set, any further
	/// Shot reports failure.
	/// </summary>
	bool _isTempFire = false;

	public void Awake()
	{
		_expirationTime = Singleton<GameMgr>.Instance.dataMgr.conf.cmdBufferDuration;

		// The HeroPropertyCache must sit on the root object, because every action and status check
		// goes through its beh.
		_hpc = transform.root.GetComponent<HeroPropertyCache>();

		for( int i = 0; i < _curVKInfo.Length; ++i )
		{
			_curVKInfo[i] = new VKInfo();
			_prevVKInfo[i] = new VKInfo();
		}

		for( int i = 0; i < _vkBuffer.Length; ++i )
		{
			_vkBuffer[i] = new VKBuffer();
			_vkBuffer[i].vk = VKCode.eVKNone;
		}
		_vkBufferWriteIndex = 0;

		for( int i = 0; i < _reserveCommands.Length; ++i )
		{
			_reserveCommands[i] = new ReserveCommand();
		}

		_rReserveIndex = 0;
		_wReserveIndex = 0;

		// RegisterCommands uses Dictionary.Add, so calling it a second time throws on the
		// duplicate skill keys.
		RegisterCommands();
	}

	public void RegisterCommands()
	{
		// A command is the key sequence in vks plus allowTime, the largest age a matching buffer
		// entry may have. With 0, only entries stamped at the current Time.time match, so each
		// one-key command fires on its own key-down.
		var kick = new VKCommand();
		kick.regCommand = HeroSkill.eHeroSkillKick;
		kick.allowTime = (0.0f);
		kick.disallowHeroState = HeroStatus.eHeroStatusBeJump | HeroStatus.eHeroStatusJump;
		kick.vks.Add(VKCode.eVKKick);

		_regCommands.Add(kick.regCommand, kick);

		var shot = new VKCommand();
		shot.regCommand = HeroSkill.eHeroSkillShot;
		shot.allowTime = (0.0f);
		shot.disallowHeroState = HeroStatus.eHeroStatusBeJump | HeroStatus.eHeroStatusJump;
		shot.vks.Add(VKCode.eVKShot);

		_regCommands.Add(shot.regCommand, shot);

		var reload = new VKCommand();
		reload.regCommand = HeroSkill.eHeroSkillReload;
		reload.allowTime = (0.0f);
		reload.disallowHeroState = HeroStatus.eHeroStatusBeJump | HeroStatus.eHeroStatusJump;
		reload.vks.Add(VKCode.eVKReload);

		_regCommands.Add(reload.regCommand, reload);

		var swap = new VKCommand();
		swap.regCommand = HeroSkill.eHeroSkillSwap;
		swap.allowTime = (0.0f);
		swap.vks.Add(VKCode.eVKSwap);

		_regCommands.Add(swap.regCommand, swap);

		var grenade = new VKCommand();
		grenade.regCommand = HeroSkill.eHeroSkillGrenade;
		grenade.allowTime = (0.0f);
		grenade.disallowHeroState = HeroStatus.eHeroStatusBeJump | HeroStatus.eHeroStatusJump;
		grenade.vks.Add(VKCode.eVKGrenade);

		_regCommands.Add(grenade.regCommand, grenade);

		var grappleRelease = new VKCommand();
		grappleRelease.regCommand = HeroSkill.eHeroSkillGrappleRelease;
		grappleRelease.allowTime = (0.0f);
		grappleRelease.disallowHeroState = HeroStatus.eHeroStatusDash;
		grappleRelease.vks.Add(VKCode.eVKGrappleRelease);

		_regCommands.Add(grappleRelease.regCommand, grappleRelease);
	}

	public VKState GetKeyState(VKCode inputKey)
	{
		// Holds only this frame's raw event; CheckKeyState turns Down and Up back to None within
		// the same Update.
		return _curVKInfo[(int)inputKey].vks;
	}

	public VKState GetPrevKeyState(VKCode inputKey )
	{
		return _prevVKInfo[(int)inputKey].vks;
	}

	/// <summary>
	/// Resetting the indices empties both rings; queued _vkEvents and _isTempFire are left
	/// untouched.
	/// </summary>
	public void ClearKeys()
	{
		for( int i = 0; i < _vkBuffer.Length; ++i )
		{
			_vkBuffer[i].vk = VKCode.eVKNone;
		}

		for( int i = 0; i < _curVKInfo.Length; ++i )
		{
			_curVKInfo[i] = new VKInfo();
		}

		for( int i = 0; i < _prevVKInfo.Length; ++i )
		{
			_prevVKInfo[i] = new VKInfo();
		}

		_vkBufferWriteIndex = 0;

		_rReserveIndex = 0;
		_wReserveIndex = 0;
	}

	public void Polling( VKCode vk, VKState vks )
	{
		// Rejecting None, the count sentinel and anything outside them keeps later (int)vk
		// indexing in range.
		if( VKCode.eVKNone >= vk ||
		    VKCode.eVK_Count <= vk )
			return;

		var vkEvent = new VKEvent();
		vkEvent.vk = vk;
		vkEvent.vks = vks;

		_vkEvents.Add(vkEvent);
	}

	void CountVKSign(VKEvent vkEvent)
	{
		// While grappled, every key is treated as the grapple release key.
		if( _hpc.beh.HasStatus(HeroStatus.eHeroStatusBeGrapple) )
		{
			vkEvent.vk = VKCode.eVKGrappleRelease;
		}

		float nowTime = Time.time;

		_curVKInfo[(int)vkEvent.vk].vks = vkEvent.vks;
		_curVKInfo[(int)vkEvent.vk].time = nowTime;

		// Only key-downs enter the buffer and can trigger commands; other states just update
		// _curVKInfo.
		if( 0 != (vkEvent.vks & VKState.eKeyStateDown) )
		{
			var buff = _vkBuffer[_vkBufferWriteIndex];
			buff.vk = vkEvent.vk;
			buff.time = nowTime;

			// Matching runs before the write index advances, so it starts from the entry just
			// written.
			var command = CommitSkillWithKeyBuffs();

			if( HeroSkill.eHeroSkillNone != command &&
			    false == DoSkill(command) )
			{
				_reserveCommands[_wReserveIndex].command = command;
				_reserveCommands[_wReserveIndex].regTime = nowTime;
				_wReserveIndex = (_wReserveIndex+1) % _reserveCommands.Length;
			}

			// Advancing modulo 20 keeps the last 20 key-downs.
			_vkBufferWriteIndex = (_vkBufferWriteIndex+1) % _vkBuffer.Length;
		}
	}


	public void Update()
	{
		// Reserved commands are retried once per processed event, so they are retried only on
		// frames that receive events.
		if( 0 < _vkEvents.Count )
		{
			for( int i = 0; i < _vkEvents.Count; ++i )
			{
				CountVKSign(_vkEvents[i]);

				CheckReserveCommand();
			}

			_vkEvents.Clear();
		}

		// Runs after the events, so this frame's Down or Up reaches prev before CheckETCCommand
		// reads it.
		CheckKeyState();

		CheckETCCommand();
	}

	/// <summary>
	/// Trace for one key: a Down event sets prev to Down and clears cur; the next frame without an
	/// event turns Down into Pressed; an Up event sets prev to Up, and the following frame returns
	/// it to None.
	/// </summary>
	void CheckKeyState()
	{
		float nowTime = Time.time;

		for( int i = 0; i < _curVKInfo.Length; ++i )
		{
			if( VKState.eKeyStateNone == _curVKInfo[i].vks &&
			    VKState.eKeyStateNone == _prevVKInfo[i].vks )
				continue;

			if( VKState.eKeyStateDown ==
			    (VKState.eKeyStateDown & _prevVKInfo[i].vks) &&
			    VKState.eKeyStateNone == _curVKInfo[i].vks )
			{
				_prevVKInfo[i].vks = VKState.eKeyStatePressed;
				_prevVKInfo[i].time = nowTime;
			}
			else if( VKState.eKeyStateUp ==
			    (VKState.eKeyStateUp & _prevVKInfo[i].vks) &&
			    VKState.eKeyStateNone == _curVKInfo[i].vks )
			{
				_prevVKInfo[i].vks = VKState.eKeyStateNone;
				_prevVKInfo[i].time = nowTime;
			}
			else if( VKState.eKeyStateDown == _curVKInfo[i].vks )
			{
				_prevVKInfo[i].vks = VKState.eKeyStateDown;
				_prevVKInfo[i].time = nowTime;

				_curVKInfo[i].vks = VKState.eKeyStateNone;
				_curVKInfo[i].time = nowTime;
			}
			else if( VKState.eKeyStateUp == _curVKInfo[i].vks )
			{
				_prevVKInfo[i].vks = VKState.eKeyStateUp;
				_prevVKInfo[i].time = nowTime;

				_curVKInfo[i].vks = VKState.eKeyStateNone;
				_curVKInfo[i].time = nowTime;
			}
		}
	}

	/// <summary>
	/// Returns the first registered skill, in dictionary order, whose whole sequence matches the
	/// newest entries, or None.
	/// </summary>
	HeroSkill CommitSkillWithKeyBuffs()
	{
		float nowTime = Time.time;

		foreach( var pair in _regCommands )
		{
			int i = pair.Value.vks.Count -1;
			int readyPos = _vkBufferWriteIndex;

			// Walks the sequence from its last key while stepping the buffer backwards. Adding the
			// length before % keeps the index non-negative: (0 - 1 + 20) % 20 = 19. Ending at i ==
			// -1 means every key matched.
			for( ; 0 <= i; --i )
			{
				if( pair.Value.allowTime < (nowTime - _vkBuffer[readyPos].time) )
					break;

				if( _vkBuffer[readyPos].vk != pair.Value.vks[i] )
					break;

				// NOTE avoid wrong while calculation.
				readyPos = (readyPos -1 + _vkBuffer.Length) % _vkBuffer.Length;
			}

			if( -1 == i )
			{
				return pair.Key;
			}
		}

		return HeroSkill.eHeroSkillNone;
	}

	bool DoSkill(HeroSkill heroSkill)
	{
		// Skills without a case, including None, count as done, so they are never reserved.
		bool isOK = true;

		switch(heroSkill)
		{
			case HeroSkill.eHeroSkillJump:
				isOK = _hpc.beh.TryJump();
				break;

			case HeroSkill.eHeroSkillKick:
				isOK = _hpc.beh.TryKick();
				break;

			case HeroSkill.eHeroSkillShot:
				if (!_isTempFire)
				{
					isOK = _hpc.beh.TryFirePress();
					_isTempFire = isOK;
				}
				else
				{
					isOK = false;
				}

				break;

			case HeroSkill.eHeroSkillReload:
				isOK = _hpc.beh.TryReload();
				break;

			case HeroSkill.eHeroSkillSwap:
				isOK = _hpc.beh.TrySwap();
				break;

			case HeroSkill.eHeroSkillGrenade:
				isOK = _hpc.beh.TryThrow();
				break;

			case HeroSkill.eHeroSkillDashLeft:
				isOK = _hpc.beh.TryDash(-1);
				break;

			case HeroSkill.eHeroSkillDashRight:
				isOK = _hpc.beh.TryDash(1);
				break;

			case HeroSkill.eHeroSkillGrappleRelease:
				isOK = _hpc.beh.TryGrappleRelease();
				break;
		}

		return isOK;
	}

	/// <summary>
	/// Drops expired entries, then tries only the head; a refused head stays for the next call.
	/// With an expiration of 0.2, an entry from t=1.0 is dropped at t=1.25.
	/// </summary>
	void CheckReserveCommand()
	{
		// Is empty.
		if( _rReserveIndex == _wReserveIndex )
			return ;

		int curRead = _rReserveIndex;
		while( curRead != _wReserveIndex )
		{
			if( _expirationTime > (Time.time - _reserveCommands[curRead].regTime) )
				break;

			curRead = (curRead +1) % _reserveCommands.Length;
			_rReserveIndex = curRead;
		}

		// Is empty.
		if( _rReserveIndex == _wReserveIndex )
			return ;

		if( DoSkill(_reserveCommands[_rReserveIndex].command) )
		{
			_rReserveIndex = (_rReserveIndex +1) % _reserveCommands.Length;
		}
	}

	/// <summary>
	/// Runs every frame, so TryMovePress is sent on each frame while a move key is Pressed.
	/// </summary>
	void CheckETCCommand()
	{
		// NOTE : for walking
		if( 0 != ((_prevVKInfo[(int)VKCode.eVKMoveLeft].vks |
		    _prevVKInfo[(int)VKCode.eVKMoveRight].vks) & VKState.eKeyStatePressed) )
		{
			int direction = 0;
			float nearTime = 0.0f;

			// When both keys are Pressed, the later one wins: left at 2.0 and right at 2.5 gives
			// 1. If only right is Pressed, nearTime is 0, so right wins whenever its time is above
			// 0.
			if( VKState.eKeyStatePressed == ( _prevVKInfo[(int)VKCode.eVKMoveLeft].vks & VKState.eKeyStatePressed) )
			{
				direction = -1;
				nearTime = _prevVKInfo[(int)VKCode.eVKMoveLeft].time;
			}

			if( VKState.eKeyStatePressed == ( _prevVKInfo[(int)VKCode.eVKMoveRight].vks & VKState.eKeyStatePressed) &&
			    nearTime < _prevVKInfo[(int)VKCode.eVKMoveRight].time )
			{
				direction = 1;
			}

			_hpc.beh.TryMovePress(direction);
		}

		// Releasing once the shot state is None also lets the next Shot press succeed.
		if (_isTempFire)
		{
			if (VKState.eKeyStateNone == _prevVKInfo[(int) VKCode.eVKShot].vks)
			{
				_hpc.beh.TryFireRelease();
				_isTempFire = false;
			}
		}
	}
}
