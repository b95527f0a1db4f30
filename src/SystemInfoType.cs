/// <summary>
/// NoReward is 0, the default value of an unset field.
/// </summary>
public enum SystemInfoType
{ 
	NoReward,         //  奖励未达到
	GetRewardDone,    //  奖励可领,且已领
	GetRewardNotDone, //  奖励可领,但未领
}
