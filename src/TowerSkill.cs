/*
 * Plain struct of skill data plus an Action; assigning it copies every field.
 */
using System;

public struct 	TowerSkill
{
	public int id;
	public int gem;
	public int skillType;
	public string skillName;
	public Action action;
	public float coolTime;
	public float coolEndTime;
	public string value1;
	public string value2;
	public string value3;

}
