/*
 * Drives the child Animator through the aniName, dirX, dirY and buffAtkSpeed parameters, using the
 * constants below as aniName values. InitAnimator must run before ChangeAni, which does no null
 * check, while ChangeAtkSpeed simply returns when no animator is set.
 */
using UnityEngine;

public class PlayerAni : MonoBehaviour
{
	public const int STOP = 1;
	public const int WALK = 2;
	public const int ATTACK = 3;
	public const int ATKIDLE = 4;
	public const int DEAD = 5;
	public const int HIT = 6;
	public const int SKILLA = 7;
	public const int SKILLB = 8;

	private Animator anim;

    // function to call when need to initialize script references
    public void InitAnimator()
    {
        this.anim = GetComponentInChildren<Animator>();
    }

	public void ChangeAtkSpeed(float speed)
	{
		if (this.anim == null)
		{
			return;
		}
		this.anim.SetFloat("buffAtkSpeed", speed);
	}

    public void ChangeAni(int aniNumber, float dirX, float dirY)
	{
		this.anim.SetInteger("aniName", aniNumber);
		this.anim.SetFloat("dirX", dirX);
		this.anim.SetFloat("dirY", dirY);

	}
}
