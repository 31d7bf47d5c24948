/*
 * Moves a zombie's CharacterController along the world x axis only and applies gravity, using
 * MotorBase's shared fields. MoveForward and MoveBackward add to cachedMove only while grounded
 * and not tweening. UpdateMove then adds gravity, applies the accumulated move in one Move call,
 * updates walkDir and isGrounded, and clears cachedMove for the next step.
 */
using UnityEngine;

public class ZombieMotor : MotorBase
{
	/// <summary>
	/// 전진 에니메이션
	/// </summary>
	public void MoveForward(float deltaTime){

		if( !isGrounded ){
			return;
		}

		if( IsTweening() ){
			return;
		}

		cachedMove.x += transform.forward.x * moveSpeedX * deltaTime;
	}


	/// <summary>
	/// 후진 에니메이션
	/// </summary>
	public void MoveBackward(float deltaTime){

		if( !isGrounded ){
			return;
		}

		if( IsTweening() ){
			return;
		}

		cachedMove.x += -transform.forward.x * moveSpeedX * deltaTime;
	}

	public override void UpdateMove (float deltaTime)
	{
		if (_ctrl.enabled == false) 
		{
			return;
		}

		if( isGravity && ! isGrounded ){
			
			moveSpeedY += gravity * deltaTime;
			cachedGravityY = -(moveSpeedY * deltaTime);

			// 바닥 캐릭터가 땅을 뚫지 않도록 체크
			if( -0.5f > cachedGravityY ){
				// Caps the fall at 0.5 units per update.
				cachedGravityY = -0.5f;
			}

			// 바닥벽을 뚫고 나갔을 경우 조금 올림
			if( -0.5f  > _ctrl.transform.position.y ){
				Vector3 v = Vector3.zero;
				v.y = 1f;
				_ctrl.Move(v);
				cachedGravityY = 0f;
			}

		}else{
			cachedGravityY = minGravityY;

			if( moveSpeedY != 0f ){
				moveSpeedY = 0f;
			}
		}

		cachedMove.y += cachedGravityY;	// y축 중력 

		_ctrl.Move(cachedMove);

		if( ! isKnockback && 0f!=cachedMove.x ){
			walkDir = GHelper.CheckSign(cachedMove.x);
		}else{
			walkDir = 0;
		}

		isGrounded = _ctrl.isGrounded;

		cachedMove = Vector3.zero;

	}
}
