/*
 * Runs per-frame housekeeping: Escape closes the game box, DPS is recalculated about every second,
 * the time is set and boosts checked about every ten seconds, and every seven seconds a missing
 * item 101 triggers a message and help entries are checked.
 */
using UnityEngine;

public class MainUpdate : MonoBehaviour
{
	/// <summary>
	/// Starting at 10 makes the ten-second block run on the first frame.
	/// </summary>
	float playTimer = 10;
	float dpsTimer = 0;
	float subTimer = 0;
	public OptionPanel autoBtn;
	public BoostManager bm;
	bool isDungeon;

	void Start()
	{
		if (ZoneManager.instance.curZoneID > 2000)
		{
			isDungeon = true;
		}

		ConfigManager.instance.BoostLock(false);
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			GameManager.instance.SetTurnOffGameBox();
		}

		dpsTimer += Time.deltaTime;
		playTimer += Time.deltaTime;
		subTimer += Time.deltaTime;

		if (dpsTimer > 1)
		{
			DpsCalculator.instance.CalDps();
			dpsTimer = 0;
		}

		if (playTimer > 10)
		{
			playTimer = 0;
			ConfigManager.instance.SetCurTime();
			bm.CheckAllBoost();
		}

		if (subTimer > 7)
		{
			subTimer = 0;
			if (ItemManager.instance.CheckItemPosition(101, 1) == -1)
			{
				UIManager.instance.ShowMessage(0, 0, 0);
			}

			HelpManager.instance.CheckHelpArray();
		}
	}
}
