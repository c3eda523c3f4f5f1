using UnityEngine;

/// <summary>
/// Binds this controller's slot to its own button when the scene starts.
/// </summary>
public class SkillControlThird : SkillControler {
  public GameObject myButton;

  // Use this for initialization
  void Start () {
    mySlot = myButton;
	}
}
