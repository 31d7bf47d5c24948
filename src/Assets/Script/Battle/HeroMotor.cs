/*
 * Moves the hero through a CharacterController using inputs gathered during the frame. TryMove and
 * TryJump only write into cachedMove and cachedGravityY, and UpdateMove applies them once.
 * UpdateMove then clears the move and the walking direction, so input calls must repeat every
 * frame before UpdateMove runs. Landing after a jump raises onJumped and resets the jump level.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class HeroMotor : MotorBase
{
	protected	int		_jumpLv		= 0;
	protected	float	_jump1Force;
	protected	float	_jump2Force;
	private		float	jumpHeight; 

	public int	walkingDir	{get; private set;}
	private void Start()
	{
	}

	public void SetJumpHeight( float h1, float h2 )
	{
		// cachedGravityY is added straight to the per-frame move and lowered by gravity*dt² each
		// frame. With h1 = 2 and gravity = 20, the start value is sqrt(80) + 20/60 ≈ 9.28.
		_jump1Force	= Mathf.Sqrt( h1 * 2 * gravity )	+ gravity * (1.0f/60.0f);
		_jump2Force	= Mathf.Sqrt( h2 * 2 * gravity )	+ gravity * (1.0f/60.0f);
	}

	public	bool	IsJumping()		{ return !isGrounded;	}
	public	bool	IsFalling()		{ return 0 > cachedGravityY;	}
	public virtual bool TryJump()
	{
		// A jump starts only from the ground, with the controller enabled and no jump already in
		// progress.
		if( 0 == _jumpLv && true == _ctrl.enabled && false == IsJumping() )
		{
			_jumpLv			= 1;
			cachedGravityY	= _jump1Force;

			if( null != onJump )	onJump();

			return true;
		}

		return false;
	}

	public event Action onJump = () => {};
	public event Action onJumped = () => {};

	public bool TryMove( int dir )
	{
		// Horizontal input is ignored while a dash tween runs, but the call still reports true.
		if( false == IsTweening() )
		{
			cachedMove.x	+= moveSpeedX * dir * Time.deltaTime;
			transform.rotation	= Quaternion.Euler( 0f, 90f* dir, 0f );

			walkingDir		= dir;
		}

		return true;
	}

	public void TryMoveStop()
	{
		cachedMove.x	= 0;
	}

	public bool TryDash( float dashDist, float dashTime, int dashDir )
	{
		TweenerStop();
		transform.rotation	= Quaternion.Euler(0.0f, dashDir * 90.0f, 0.0f);
		_curTweener			= TweenerPositionX( dashDir * dashDist, dashTime ).SetEase( Ease.OutCirc ).OnComplete( OnCompleteDash );
		return true;
	}

	private void OnCompleteDash()
	{
		_curTweener		= null;
	}

	public override void UpdateMove( float deltaTime )
	{
		if( true == isGravity && false == isGrounded )
		{
			cachedGravityY	-= gravity *deltaTime*deltaTime;
		}
		else
		{
			// On the ground, or with gravity off, the vertical step resets to minGravityY instead
			// of accumulating.
			cachedGravityY	= minGravityY;
		}

		cachedMove.y	+= cachedGravityY;
		_ctrl.Move( cachedMove );

		if( false == isKnockback && 0!=walkingDir )
		{
			walkDir	= walkingDir;
		}
		else
		{
			walkDir	= 0;
		}
		walkingDir	= 0;

		isGrounded	= _ctrl.isGrounded;
		cachedMove	= Vector3.zero;

		if( 0 < _jumpLv && isGrounded )
		{
			if( null != onJumped )	onJumped();
			_jumpLv	= 0;
		}
	}
}
