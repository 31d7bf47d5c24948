/*
 * Plain data types that pair VKCode and VKState values with times, plus commands that bind a list
 * of VKCode values to a HeroSkill with an allowed time and a disallowed hero status.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class VKEvent
{
	public VKCode	vk;
	public VKState	vks;
}

[Serializable]
public class VKInfo
{
	public	VKState vks;
	public	float	time;
}

[Serializable]
public class VKBuffer
{
	public	VKCode	vk;
	public	float	time;
}

public class VKCommand
{
	public			HeroSkill			regCommand;
	public			float				allowTime;
	public			HeroStatus			disallowHeroState;
	public			List<VKCode>		vks = new List<VKCode>();
}

public class ReserveCommand
{
	public	HeroSkill		command;
	public	float			regTime;
}
