/// <summary>
/// Each enum's members take int values from zero in declared order, so reordering or inserting
/// members changes the numbers behind every member after the change.
/// </summary>
public enum GameModeType { kOffline, kOnline, kRecord }

public enum RestartType { kNone, kOffline, kBattles, kMoreGames }

public enum MagicType { kInvincibility, kHealth, kIceBall, kFireball, kLightening, kPoison, kPlasma, kSuper }

public enum PotionType { kRed, kBlue, kGreen, kBlack }

public enum BookType { kOrange, kBlue, kGreen, kBlack }

public enum OtherMagicItemType { kCauldronBlue, kClawRed, kFeatherGreen, kSeedsPurple }

public enum KeyType { kKeyGold }

public enum ChestType { kChestGold }

public enum GemType { kGemRed }

public enum EditorType { kTexture, kTatoo, kCallSound }
