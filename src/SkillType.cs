/// <summary>
/// Skill ids use 1, 2, 7, 8 and 11–14; others are unnamed.
/// </summary>
public enum SkillType
{
    ShengQiShi = 1,
    Summon = 2,
    Teleport = 7,
    Aspirine = 8,
    AddShield = 11,
    DaShiRenHua = 12,
    ThrowBone = 13,
    AddSpeed = 14
}
