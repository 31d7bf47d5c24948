/*
 * Stage mission that completes when the fraction of health lost is at or below the percentage from
 * args[0].
 */
using UnityEngine;
using System.Globalization;

public class StageMissionDamage : StageMission
{
    float _percentage;

	public StageMissionDamage()
	{
	}

	protected override void SetParams(params string[] param)
	{
        _percentage = float.Parse(param[0], CultureInfo.InvariantCulture);
	}

	public void OnWrite(int curHealth, int maxHealth)
    {
        // Health lost as a fraction: with 80 of 100 left this is 0.2, which completes when the
        // threshold is 0.2 or more.
        float value = 1f - ((float)curHealth / maxHealth);

        if ( _percentage >= value )
		{
            IncludeStatus( MissionStatus.eComplete );
        }
	}
}
