/// <summary>
/// Nine settings entries, implicitly numbered 0 (Music) to 8 (BindAccountOrSignOut).
/// </summary>
public enum  SettingItemType
{
	Music,
	Sound,
	MonsterPreview,
	MechPreview,
	MomoBar,
	CustomerService,
	SetGood,
	GiftCode,
	BindAccountOrSignOut,
}
