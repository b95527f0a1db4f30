/// <summary>
/// Request result codes: SUCCEED through FRIEND_NOT_EXIST take implicit values 0 to 29, the rest
/// carry explicit numbers with gaps, and several extra names repeat existing values.
/// </summary>
public enum ResultInfo{
    SUCCEED,
    BAD_PARAM,
    GEM_NOT_ENOUGH,
    GOLD_NOT_ENOUGH,
    PHYSICALPOWER_NOT_ENOUGH,
    BUYNUM_NOT_ENOUGH,
    EXCHANGE_NOT_ENOUGH,
    LEVEL_NOT_ENOUGH,
    STRENGTHEN_EXIST,
    STRENG_QUEUE_MAX,
    STRENG_QUEUE_COLDING,
    STRENGTHEN_FINISH,
    LOTTERY_NOT_ENOUGH,
    CHALLENGE_NOT_ENOUGH,
    CARD_NULL,
    CARD_TOO_MANY,
    CARD_FAIL,
    CARD_SPARE,
    CARD_NOT_EXIST,
    HERO_NOT_EXIST,
    SKILL_NOT_EXIST,
    TOWER_NOT_EXIST,
    MINING_OVER,
    USER_NOT_EXIST,
    NICKNAME_NULL,
    NICKNAME_EXIST,
    NICKNAME_INVALID,
    FRIEND_NULL,
    FRIEND_EXIST,
    FRIEND_NOT_EXIST,

    /// <summary>
    /// Explicit numbering resumes at 37, so 30 to 36 have no name and casting them gives an unnamed
    /// value.
    /// </summary>
    FRIEND_ADD_REQUEST = 37,
    FRIEND_ADD_ACCEPT = 38,
    FRIEND_ADD_REJECT = 39,
    ROBNUM_NOT_ENOUGH = 44,
    FRIEND_FULL = 45,
    HAS_SIGN = 46,
    MINECAR_CANNOT_UPGRADE = 48,
    MINECAR_CANNOT_ROB = 49,
    MINECAR_NO_GOLD = 50,
    STARS_NOT_ENOUGH = 51,
    NICKNAME_TOO_LONG = 52,

    POINT_NOT_ENOUTH = 53,

    LEVELNUM_NOT_ENOUGH = 54,
    ENERGY_FULL = 55,
    EMPLOY_IN_WATITIME = 56,
    RECEIVE_PP_TOO_MUCH = 60,
    ALREADY_FRIEND = 64,
    PEER_FRIEND_FULL = 65,
    MECH_BAG_FULL = 66,
    MECH_NOT_EXIST = 67,
    NO_RANK_REWARD = 68,
    CODE_INVALID = 69,
    GIFT_RECEIVED = 70,
    GUNNER_BAGL_FULL = 72,
    EQUIPFRAG_NOT_ENOUGH=73,
    CHECK_PPMSG_FAILED = 124,
    TASK_CANNOT_CHECK = 125,

    PPMSG_NOT_EXIST = 134,
    RESP_SYS_MSG_NOT_EXIST = 135,

    // Names the callers use for codes above; the last two are message ids, not server codes.
    Success = SUCCEED,
    /// <summary>
    /// Several names share 0, so ToString or Enum.GetName on SUCCEED may return any of them.
    /// </summary>
    SUCCESS = SUCCEED,
    SYS_SUCCESS = SUCCEED,
    OK = SUCCEED,
    pass = SUCCEED,
    /// <summary>
    /// ERR_BATTLE_COUNT equals 13 and ERR_PHYSICAL_POWER_NOT_ENOUGH equals 4, so one switch cannot
    /// case both an alias and its original.
    /// </summary>
    ERR_BATTLE_COUNT = CHALLENGE_NOT_ENOUGH,
    ERR_PHYSICAL_POWER_NOT_ENOUGH = PHYSICALPOWER_NOT_ENOUGH,
    MONTH_CARD_EXPIRED = 40,
    CAN_NOT_PAY = 41,
}
