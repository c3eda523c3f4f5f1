/*
 * Forwards animation state to the first Animator among the children: the constants are values for
 * its aniNumber integer parameter, sent along with a facing direction.
 */
using UnityEngine;

public class MonsterAni : MonoBehaviour
{
  public const int IDLE = 1;
  public const int MOVE = 2;
  public const int ATTACK = 3;
  public const int DEAD = 4;
  public const int STUN = 5;
  public const int HIT = 6;
  public const int SKILLA = 7;

  Animator anim;

  void Start()
  {
		// May be null; ChangeAni and PlayStopAni then do nothing.
		anim = GetComponentInChildren<Animator>();
  }

  public void ChangeAni(int aniNumber, float dirX, float dirY)
  {
		if (anim == null) return;

		anim.SetInteger("aniNumber", aniNumber);
		anim.SetFloat("dirX", dirX);
		anim.SetFloat("dirY", dirY);
  }

  public void PlayStopAni(bool _play)
  {
		if (anim == null) return;

		// Disabling the Animator freezes the current pose until it is enabled again.
		anim.enabled = _play;
  }
}
