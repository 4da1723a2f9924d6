/*
 * Keeps the game's saved progress and settings behind static calls: most methods build a key from
 * one of the private key constants, sometimes joined with a number, an enum's integer or name, or
 * a StableHash of the text, then read or write an int or string through KTPlayerPrefs. Audio
 * levels go through Unity's PlayerPrefs, and the death position goes through PlayerPrefsX. A flag
 * counts as set when its stored int is non-zero, so resets write 0. Init must run before play: it
 * decides isProVersion, starts AdManager and, on the first launch only, seeds stats, upgrade
 * prices, the reward value and audio levels. Kill and unlock calls feed the all-bosses, all-clans
 * and all-mates checks, which drive the one-time game-won alert.
 */
using System;
using System.Reflection;
using UnityEngine;

public static class Controller {

	/// <summary>
	/// Saved-data key names. Changing any of these strings leaves values saved under the old text
	/// unreachable, so existing players would lose that progress.
	/// </summary>
	private  const string strengthKey = "Sqwedas";
	private  const string speedKey = "Spdddasdsadas";
	private  const string staminaKey = "St;sadlwpadoasp";
	private  const string attackKey = "AKldkasldkasldkwlke";
	private  const string firstRunKey = "Frjasdksajdaskjkj";
	private  const string killsKey = "Kkalsdklasdkasl";
	private  const string currencyKey = "Mlksdlasksalklk";
	private  const string totalCurrencyKey = "Tkasldasjdasj";
	private  const string strengthUpgradePrice = "Spdasl;dsalksadkl";
	private  const string speedUpgradePrice = "St;dsalksadkl";
	private  const string staminaUpgradePrice = "Sm;dsalksadkl";
	private  const string attackUpgradePrice = "AGDLalsk-popo";
	private  const string rainKey = "Rkawldsak";
	private  const string playerAttackKey = "PAalsdkasldjsa";
	private  const string dayTimeKey = "dKTlwadjkasjaskjd";
	private  const string levelKey = "Llaskdladaslj";
	private  const string combinationKey = "CKsakdlaslx;;;;";
	private  const string gamePlayCountKey = "GPKaldlwl;llk";
	private  const string restartCountKey = "RSdkasldlPKaldlwl;llk";
	private  const string rewardVideoKey = "RVKlasdpqwell;;l;l";
	private  const string familyKey = "FLKasdpwpwoeop";
	private  const string familyDeathKey = "fDDLKSalsdalsk";
	private  const string InstructionKey = "FMKASDladskdlsk";
	private  const string workersKey = "KDslk123213021-1203-";
	private  const string queenKey = "QKKKKKKasldkas-1203-";
	private  const string queenMoveKey = "QKKKKKKasMMMMmldkas-1203-";
	private  const string soliderKey = "SKLKDSLkasld00090";
	private  const string instructionEnemyKey = "IEKlaskdalskl";
	private  const string workersCurrentCategoryKey = "WKCKslada00```-1203-";
	private  const string solidersCurrentCategoryKey = "SDKLSDda00```-1203-";
	private  const string unlockedWorkersKey = "lakdlaskdlasdklsaWKey";
	private  const string unlockedSoldiersKey = "lakdlaskdlasdklsaSolskdaKey";
	private  const string enemyClanDeathKey = "ECLdklasdklakalsdklasdkasldkl";
	private  const string bossDeathKey = "BKDLKas2oepweqwe@@!#@!#";
	private  const string superBossDeathKey = "SBKDLKao2pe12op21pwqoeqqWEQWOpoppo";
	private  const string textureIndexKey = "tuskdlasdklsa";
	private  const string callSoundIndexKey = "cSldksalksdalk";
	private  const string tatooIndexKey = "tatooIndexKey";
	private  const string gameWonKey = "GEWLEKW";
	private  const string startClipKey = "SCKLskdalsk";
	private  const string attackClipKey = "ACLKasldkldksl";
	private  const string taskKey = "TKldkaskdlskeowqpop-0-";
	private  const string miniTaskKey = "MTKldkaskdlskeowqpop-0-";
	private  const string eggTimeKey = "E!3pdf4oplekr";
	private  const string eggHatchKey = "EHLSKdas;ld;l";
	private  const string eggHatchTimeKey = "k2EHLSKdas;ld;l";
	private  const string qualityKey = "qkla-2eowpq";
	private  const string musicKey = "Music";
	private  const string sfxKey = "SFX";
	private  const string nameKey = "NKJDkasdoasidqwowioi";
	private  const string logKey = "Lkalskd2oewqoeiqwoeiwoqei";
	private  const string bookKey = "BKlfkslkdapodpoeqpwewoi";
	private  const string potionKey = "potionKey";
	private  const string otherMagicItemKey = "otherMagicItemKey";
	private  const string magicKey = "magicKey";
	private  const string chestKey = "chestKey";
	private  const string keyKey = "keyKey";
	private  const string tatooCraftKey = "tatooCraftKey";
	private  const string gemKey = "gemKey";
	private  const string wiseMessageKey = "WMKSDaspdoa-0-0-";
	private  const string removeAdsKey = "RKklsadksaapoda";
	private  const string initialMessageKey = "IMLKdlaskdsaok";
	private  const string deathMessageKey = "DLKlsaIMLKdlaskdsaok";
	private  const string unlockBossKey = "UBKLkald0e021";
	private  const string unlockClanBossKey = "UCBKLkald0e02144";
	private  const string invasionEnemyTypeKey = "ETKVKlkcIVKLDlsdsa--";
	private  const string invasionNumberKey = "NNNETKVKlkcIVKLDlsdsa--";
	private  const string messageCountKey = "mSkadaskdqpdoaspdopa";
	private  const string storykey = "KSKLDsadksal";
	private  const string questKey = "qLASKdaslkda";
	private  const string familyFriendKey = "familyFriendKey";
	private  const string backgroundMusicIndexKey = "backgounrMusicIndexKey";
	private  const string ambushEnableKey = "ambushEnableKey";
	private  const string cubBornKey = "cubBornKey";
	private  const string canAddRandomBossesKey = "canAddRandomBosses";
	private  const string deathPosKey = "deathPosKey";
	private  const string spawnPointKey = "spawnPointKey";

	/// <summary>
	/// These identifiers are empty until SetIds fills them.
	/// </summary>
	private static  string appleBundleId;
	public static  string inAppId1;
	public static  string inAppId2;
	public static  string inAppId3;
	public static	string inAppIdSpecial;
	public const  	string facebookPageURL = "https://www.facebook.com/examplegamestudio/";
	public const 	bool isAmazon = false;
	public static string googlePackageName;
	public static string amazonPackageName;
	public static string appleId;
	public static string mainCharacter;
	public static string gameTitleMenu;
	public static string shareMsg;

	public static bool isProVersion;
	
	/// <summary>
	/// Fixed tuning values that other code reads directly.
	/// </summary>
	public const int battleEnemyCount = 3;
	public static int adventureNumber;
	public const int maxAdventures = 12;

	/// <summary>
	/// Minutes from laying to hatching for eggs 1 to 4. SetEggHatchTime multiplies them by 60 to
	/// get seconds.
	/// </summary>
	public const int egg1HatchTimeInMinutes = 6;
	public const int egg2HatchTimeInMinutes = 45;
	public const int egg3HatchTimeInMinutes = 30;
	public const int egg4HatchTimeInMinutes = 90;

	public static bool shouldSwitchToUpgrades;

	/// <summary>
	/// These are the two parameters of the level curve used by GetLevel, GetCurrentLevelValue and
	/// GetNextLevelValue.
	/// </summary>
	public const int levelIncrementScore = 1000;
	public const float exponent = 1.3f;

	public const int invincibilityPrice = 2000;
	public const int lighteningBoltPrice = 2000;
	public const int iceBallPrice = 2000;
	public const int fireballPrice = 4000;

	public const int removeAdsBonusPoints = 2000;

	public const int inApp1Points = 80000;
	public const int inApp2Points = 200000;
	public const int inApp3Points = 500000;
	public const int inAppSpecialPoints = 80000;
	
	/// <summary>
	/// This is the amount one upgrade adds to each stat. GetPoints also divides by it to turn a raw
	/// stat into upgrade points.
	/// </summary>
	private const  int strengthIncreaseValue = 20;
	private const  int speedIncreaseValue = 2;
	private const  int staminaIncreaseValue = 2;
	private const  int attackIncreaseValue = 10;

	/// <summary>
	/// Init writes these stat values on the first launch. GetPoints measures progress from them.
	/// </summary>
	private const  int strengthStartingValue = 800;
	private const int speedStartingValue = 10;
	private const int staminaStartingValue = 10;
	public const int attackStartingValue = 44;
	
	/// <summary>
	/// This is the first price of every upgrade. DoubleAmount writes it when a price is still 0,
	/// and doubles the price after that.
	/// </summary>
	private const int upgradesStartingPrice = 100;

	/// <summary>
	/// Static, in-memory only state. Apart from isInitialized, which guards Init, these values are
	/// not saved, so gameType and battleType reset on every launch until set again.
	/// </summary>
	static bool isInitialized;
	static Constants.GameType gameType;
	static Constants.EnemyType battleType;
	public static bool isBattlesMode;
	public static GameModeType gameModeType = GameModeType.kOffline;

	public static bool canPlayStartingAd = true;
	public static int cutSceneStoryNumber = 14;
	/// <summary>
	/// Stores the platform identifiers and derives the three pack IDs and the special pack ID from
	/// the Google Play package name, so a package "pkg" gives "pkg.pack1", "pkg.pack2", "pkg.pack3"
	/// and "pkg.special.pack". Call this before reading any inAppId field.
	/// </summary>
	public static void SetIds(string mainCharacterName ,string gameTitleOnMenu  , string iosBundleId , string googlePlayBundleId,string amazonBundleId ,
	                          string iOSAppleId,string sharingMessage)
	{
		mainCharacter = mainCharacterName;
		gameTitleMenu = gameTitleOnMenu;
		appleBundleId = iosBundleId;
		googlePackageName	= googlePlayBundleId;
		amazonPackageName	= amazonBundleId;
		appleId = iOSAppleId;
		shareMsg = sharingMessage;
		inAppId1 = googlePackageName + ".pack1";
		inAppId2 = googlePackageName + ".pack2";
		inAppId3 = googlePackageName + ".pack3";
		inAppIdSpecial = googlePackageName + ".special.pack";

	}
    /// <summary>
    /// Reads a one-way flag: any non-zero stored value counts as set, and 0 means never set.
    /// </summary>
    public static bool CanAddRandomBosses()
    {
        int flag = KTPlayerPrefs.GetInt(canAddRandomBossesKey);
        if (flag == 0)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Writes a non-zero marker. The value itself is never read back, only compared with 0.
    /// </summary>
    public static void AddRandomBosses()
    {
        KTPlayerPrefs.SetInt(canAddRandomBossesKey, 1212);
    }
    /// <summary>
    /// Magic, tattoo craft, key, chest, book, gem, potion and other-item flags each live under
    /// their own prefix plus "_" and a number, so each item has its own independent flag.
    /// </summary>
    public static bool IsMagicCrafted(MagicType type)
	{
		int flag = KTPlayerPrefs.GetInt(magicKey + "_" + (int)type);
		if(flag == 0){
			return false;
		}
		return true;
	}

	public static void CraftMagic(MagicType type)
	{
		KTPlayerPrefs.SetInt(magicKey + "_" + (int)type,1212);
	}

	public static bool IsTatooCrafted(int num)
	{
		int flag = KTPlayerPrefs.GetInt(tatooCraftKey + "_" + num);
		if(flag == 0){
			return false;
		}
		return true;
	}
	public static void CraftTatoo(int num)
	{
		KTPlayerPrefs.SetInt(tatooCraftKey+ "_" + num,1212);
	}

	public static bool IsKeyUnlocked(KeyType type)
	{
		int flag = KTPlayerPrefs.GetInt(keyKey + "_" + (int)type);
		if(flag == 0){
			return false;
		}
		return true;
	}

	public static void UnlockKey(KeyType type)
	{
		KTPlayerPrefs.SetInt(keyKey + "_" + (int)type,1212);
	}

	public static bool IsChestUnlocked(ChestType type)
	{
		int flag = KTPlayerPrefs.GetInt(chestKey + "_" + (int)type);
		if(flag == 0){
			return false;
		}
		return true;
	}

	/// <summary>
	/// True only if all twelve listed potions, books and other magic items have their flags set.
	/// Gems, keys and chests are not part of this check.
	/// </summary>
	public static bool AreAllMagicItemsCollected()
	{
		if (IsPotionUnlocked (PotionType.kBlack) &&
		    IsPotionUnlocked (PotionType.kBlue) &&
		    IsPotionUnlocked (PotionType.kGreen) && 
		    IsPotionUnlocked (PotionType.kRed) &&
		    IsBookUnlocked (BookType.kBlack) && 
		    IsBookUnlocked (BookType.kBlue) &&
		    IsBookUnlocked (BookType.kGreen) && 
		    IsBookUnlocked (BookType.kOrange)  &&
		    IsOtherMagicItemUnlocked (OtherMagicItemType.kCauldronBlue) && 
		    IsOtherMagicItemUnlocked (OtherMagicItemType.kClawRed) &&
		    IsOtherMagicItemUnlocked (OtherMagicItemType.kFeatherGreen) && 
		    IsOtherMagicItemUnlocked (OtherMagicItemType.kSeedsPurple)) {
				return true;
		}
		return false;
	}

	public static void UnlockChest(ChestType type)
	{
		KTPlayerPrefs.SetInt(chestKey + "_" + (int)type,1212);
	}

	public static bool IsBookUnlocked(BookType type)
	{
		int flag = KTPlayerPrefs.GetInt(bookKey + "_" + (int)type);
		if(flag == 0){
			return false;
		}
		return true;
	}

	public static void UnlockBook(BookType type)
	{
		KTPlayerPrefs.SetInt(bookKey + "_" + (int)type,1212);
	}

	public static bool IsGemUnlocked(GemType type)
	{
		int flag = KTPlayerPrefs.GetInt(gemKey + "_" + (int)type);
		if(flag == 0){
			return false;
		}
		return true;
	}

	public static void UnlockGem(GemType type)
	{
		KTPlayerPrefs.SetInt(gemKey + "_" + (int)type,1212);
	}

	public static bool IsPotionUnlocked(PotionType type)
	{
		int flag = KTPlayerPrefs.GetInt(potionKey + "_" + (int)type);
		if(flag == 0){
			return false;
		}
		return true;
	}

	public static void UnlockPotion(PotionType type)
	{
		KTPlayerPrefs.SetInt(potionKey + "_" + (int)type,1212);
	}

	public static bool IsOtherMagicItemUnlocked(OtherMagicItemType type)
	{
		int flag = KTPlayerPrefs.GetInt(otherMagicItemKey + "_" + (int)type);
		if(flag == 0){
			return false;
		}
		return true;
	}

	public static void UnlockOtherMagicItem(OtherMagicItemType type)
	{
		KTPlayerPrefs.SetInt(otherMagicItemKey + "_" + (int)type,1212);
	}



	/// <summary>
	/// Flags with a single fixed key follow the same rule: 0 means unset and any other value means
	/// set.
	/// </summary>
	public static bool IsCubBorned()
	{
		int flag = KTPlayerPrefs.GetInt(cubBornKey);
		if(flag == 0){
			return false;
		}
		return true;
	}

	public static void CubBorned()
	{
		KTPlayerPrefs.SetInt(cubBornKey,1212);
	}

	public static bool IsAmbushEnabled()
	{
		int flag = KTPlayerPrefs.GetInt(ambushEnableKey);
		if(flag == 0){
			return false;
		}
		return true;
	}

	public static void EnableAmbush()
	{
		KTPlayerPrefs.SetInt(ambushEnableKey,1212);
	}

	public static int GetBackgroundMusicIndex()
	{
		return KTPlayerPrefs.GetInt(backgroundMusicIndexKey);
	}

	public static void SetBackgroundMusicIndex(int index)
	{
		KTPlayerPrefs.SetInt(backgroundMusicIndexKey,index);
	}

	/// <summary>
	/// Uses familyKey plus "_" and the number. This is a different stored record from
	/// IsFamilyMemberUnlocked, which builds its key from familyKey with StableHash, so being a
	/// friend and being unlocked are tracked separately.
	/// </summary>
	public static bool IsFamilyFriend(int familyNumber)
	{
		string key = familyKey + "_" + familyNumber;
		int flag = KTPlayerPrefs.GetInt(key);
		if(flag == 0){
			return false;
		}
		return true;

	}

	public static void MakeFamilyFriend(int familyNumber)
	{
		string key = familyKey + "_" + familyNumber;
		
		KTPlayerPrefs.SetInt(key,1212);
	}

	/// <summary>
	/// Stores the tattoo selected for each family member under tatooIndexKey_family. Purchases are
	/// stored separately under tatooIndexKey_family_tattoo, so choosing a tattoo and owning it are
	/// independent.
	/// </summary>
	public static int GetTatooIndex(int familyIndex)
	{
		return KTPlayerPrefs.GetInt(tatooIndexKey + "_" + familyIndex);
	}

	public static void SetTatooIndex(int familyIndex,int tatooIndex)
	{
		KTPlayerPrefs.SetInt(tatooIndexKey + "_" + familyIndex, tatooIndex);
	}

	/// <summary>
	/// Tattoo 0 always counts as purchased whatever is stored, so every family member owns it by
	/// default.
	/// </summary>
	public static bool IsTatooPurchased(int familyIndex , int tatooIndex)
	{
		string key = tatooIndexKey + "_" + familyIndex + "_" + tatooIndex;
		int flag = KTPlayerPrefs.GetInt(key);
		if(flag != 0 || tatooIndex == 0){
			return true;
		}
		return false;
	}

	public static void PurchaseTatoo(int familyIndex , int tatooIndex)
	{
		string key = tatooIndexKey + "_" + familyIndex + "_" + tatooIndex;
		KTPlayerPrefs.SetInt(key,1212);
	}

	public static int GetCallSoundIndex()
	{
		return KTPlayerPrefs.GetInt(callSoundIndexKey);
	}
	
	public static void SetCallSoundIndex(int index)
	{
		KTPlayerPrefs.SetInt(callSoundIndexKey,index);
	}

	/// <summary>
	/// Call sound 0 is always owned. Any other sound needs its own non-zero purchase flag.
	/// </summary>
	public static bool IsCallSoundPurchased(int index)
	{
		string key = callSoundIndexKey + "_" + index;
		int flag = KTPlayerPrefs.GetInt(key);
		if(flag != 0 || index == 0){
			return true;
		}
		return false;
	}

	public static void PurchaseCallSound(int index)
	{
		string key = callSoundIndexKey + "_" + index;
		KTPlayerPrefs.SetInt(key,1212);
	}
	
	/// <summary>
	/// Texture indices 0 and 1 both count as purchased without a stored flag. Only indices 2 and
	/// above need PurchaseTexture.
	/// </summary>
	public static bool IsTexturePurchased(int characterIndex, int textureIndex)
	{
		string key = textureIndexKey + "_" + characterIndex + "_" + textureIndex;
		int flag = KTPlayerPrefs.GetInt(key);
		if(flag != 0 || textureIndex <= 1){
			return true;
		}
		return false;
	}
	
	public static void PurchaseTexture(int characterIndex, int textureIndex)
	{
		string key = textureIndexKey + "_" + characterIndex + "_" + textureIndex;
		KTPlayerPrefs.SetInt(key,1212);
	}
	
	/// <summary>
	/// The selected texture per family member lives under textureIndexKey_family. This key is
	/// shorter than the purchase keys, which add the texture number.
	/// </summary>
	public static void SetTextureIndex(int familyIndex,int textureIndex)
	{
		string key = textureIndexKey + "_" + familyIndex;
		KTPlayerPrefs.SetInt(key,textureIndex);
	}
	
	public static int GetTextureIndex(int familyIndex)
	{
		string key = textureIndexKey + "_" + familyIndex;
		return KTPlayerPrefs.GetInt(key);
	}

	/// <summary>
	/// Increments the counter on every call and returns the new value, so the first call ever
	/// returns 1. Calling it only to peek also advances the count.
	/// </summary>
	public static int GetInitialMessageShowCount()
	{
		int cnt = KTPlayerPrefs.GetInt(initialMessageKey) + 1;
		KTPlayerPrefs.SetInt(initialMessageKey,cnt);
		return cnt;
	}

	/// <summary>
	/// Each call stores the next count. The method returns true for the first six calls ever
	/// (counts 1 to 6) and false from the seventh call on.
	/// </summary>
	public static bool CanShowDeathMessage()
	{
		int cnt = KTPlayerPrefs.GetInt(deathMessageKey) + 1;
		bool flag = false;
		if(cnt <= 6)
		{
			flag = true;
		}
		else
		{
			flag = false;
		}
		KTPlayerPrefs.SetInt(deathMessageKey,cnt);
		return flag;

	}

	public static bool IsRemoveAdsPurchased()
	{
		int flag = KTPlayerPrefs.GetInt(removeAdsKey);
		if(flag == 0){
			return false;
		}
		return true;
	}

	/// <summary>
	/// Any non-zero value marks the purchase. Init reads this flag to set isProVersion.
	/// </summary>
	public static void PurchaseRemoveAds()
	{
		KTPlayerPrefs.SetInt(removeAdsKey,123);
	}

	/// <summary>
	/// A null result from the store is turned into an empty string, so callers never get null.
	/// </summary>
	public static string GetUserName()
	{
		string name = KTPlayerPrefs.GetString(nameKey);
		if(name == null)
		{
			name = string.Empty;
		}
		return name;
	}

	public static void SetUserName(string name)
	{
		KTPlayerPrefs.SetString(nameKey,name);
	}

	/// <summary>
	/// Works as a round-robin: it returns the stored index and saves the next one, wrapping to 0
	/// when the next one would reach maxCount. With maxCount 3 successive calls return 0, 1, 2, 0.
	/// If a stored index is already at or past maxCount, it is returned once and then reset to 0.
	/// </summary>
	public static int GetWiseIndex(int maxCount)
	{
		int currentIndex = KTPlayerPrefs.GetInt(wiseMessageKey);

		int nextIndex = currentIndex + 1;
		if(nextIndex > maxCount - 1)
		{
			nextIndex = 0;
		}
		KTPlayerPrefs.SetInt(wiseMessageKey,nextIndex);
		return currentIndex;
	}

	/// <summary>
	/// Super bosses show only once every normal boss and all four enemy clans are down.
	/// </summary>
	public static bool CanShowSuperBosses()
	{
		return AreAllBossesDefeated() && AreAllEnemyClansDefeated();
	}

	/// <summary>
	/// Family members 1 to 6 must all be unlocked. The first one missing ends the check early.
	/// </summary>
	public static bool AreAllMatesFound()
	{
		if(!IsFamilyMemberUnlocked(1))
		{
			return false;
		}
		if(!IsFamilyMemberUnlocked(2))
		{
			return false;
		}
		if(!IsFamilyMemberUnlocked(3))
		{
			return false;
		}
		if(!IsFamilyMemberUnlocked(4))
		{
			return false;
		}
		if(!IsFamilyMemberUnlocked(5))
		{
			return false;
		}
		if(!IsFamilyMemberUnlocked(6))
		{
			return false;
		}
		return true;
	}
	/// <summary>
	/// Marks a log touched by storing a non-empty string. The key joins the owner enum's name, the
	/// log number and the family number, and player logs use family -1. After each touch, if all
	/// logs are done and a GameController exists, the home-base tip is shown again on every such
	/// call.
	/// </summary>
	public static void TouchLog(Constants.LogOwner owner,int logNum,int familyNumber)
	{
		KTPlayerPrefs.SetString(logKey + "_" + owner + "_$"+logNum +"_@" + familyNumber,"alsd;sa");
		if (AreAllLogsTouched() && GameController.SharedController()) {
			GameController.SharedController().ShowTipText("Your Home Base is Complete!",3f);
		}
	}

	/// <summary>
	/// Checks 20 logs in all: player logs 1 to 4 with family -1, then mate logs 1 to 4 for each of
	/// families 1 to 4. Any missing log leaves the result false.
	/// </summary>
	static bool AreAllLogsTouched()
	{
		bool bAns = true;
		for(int i = 0;i < 4;++i)
		{
			if (!IsLogTouched (Constants.LogOwner.kOwnerPlayer, i+1, -1)) {
				bAns = false;
				break;
			}
		}
		if(bAns)
		{
			for(int i = 0;i < 4;++i)
			{
				for(int j = 0;j < 4;++j)
				{
					if (!IsLogTouched (Constants.LogOwner.kOwnerPlayerMate, i+1, j+1)) {
						bAns = false;
						break;
					}
				}
			}
		}
		return bAns;
	}
	/// <summary>
	/// A log counts as touched when its stored string is neither null nor empty.
	/// </summary>
	public static bool IsLogTouched(Constants.LogOwner owner,int logNum,int familyNumber)
	{
		string value = KTPlayerPrefs.GetString(logKey + "_" + owner + "_$"+logNum +"_@" + familyNumber);
		if(value != null && !(value.Equals(string.Empty)))
		{
			return true;
		}
		return false;
	}


	/// <summary>
	/// Linear search of ignoreTypes for checkType. An empty array means nothing is ignored.
	/// </summary>
	static bool IsIgnoreable(Constants.EnemyBossType [] ignoreTypes,Constants.EnemyBossType checkType)
	{
		bool bAns = false;
		for(int i = 0;i < ignoreTypes.Length;++i)
		{
			if(checkType == ignoreTypes[i])
			{
				bAns = true;
				break;
			}
		}
		return bAns;
	}

	/// <summary>
	/// Walks every value of the boss enum and skips value 0, the rhino beetle and the butterfly. It
	/// stops at the first boss not yet killed, so adding an enum member makes this return false
	/// until that boss is killed as well.
	/// </summary>
	public static bool AreAllBossesDefeated()
	{
		var bossTypes = Enum.GetValues(typeof(Constants.EnemyBossType));
		bool bAns = true;
		Constants.EnemyBossType [] ignoreTypes = 
		{
			Constants.EnemyBossType.kBossRhinoBeetle,
			Constants.EnemyBossType.kEnemyButterFly
		};
		foreach(Constants.EnemyBossType enemyType in bossTypes)
		{
			if(!IsBossKilled(enemyType) && (int)enemyType != 0 && 
				!IsIgnoreable(ignoreTypes,enemyType))// No type for 0
			{
				bAns = false;
				break;
			}
		}
		return bAns;
		
	}

	/// <summary>
	/// Same walk as AreAllBossesDefeated, with the same skipped types, but it checks the separate
	/// super-boss kill records.
	/// </summary>
	public static bool AreAllSuperBossesDefeated()
	{
		var bossTypes = Enum.GetValues(typeof(Constants.EnemyBossType));
		bool bAns = true;
		Constants.EnemyBossType [] ignoreTypes = 
		{
			Constants.EnemyBossType.kBossRhinoBeetle,
			Constants.EnemyBossType.kEnemyButterFly
		};
		foreach(Constants.EnemyBossType enemyType in bossTypes)
		{
			if(!IsSuperBossKilled(enemyType) && (int)enemyType != 0 &&
				!IsIgnoreable(ignoreTypes,enemyType))// No type for 0
			{
				bAns = false;
				break;
			}
		}
		return bAns;
	}

	/// <summary>
	/// Enemy clans are numbered 1 to 4, and all four must be killed.
	/// </summary>
	public static bool AreAllEnemyClansDefeated()
	{
		return IsEnemyClanKilled(1) && IsEnemyClanKilled(2) && IsEnemyClanKilled(3) && IsEnemyClanKilled(4);
	}

	/// <summary>
	/// Audio levels use Unity's PlayerPrefs directly, not KTPlayerPrefs. Before Init seeds 0.8 and
	/// 1.0 on the first run, a missing key reads as 0.
	/// </summary>
	public static float GetMusicValue()
	{
		return PlayerPrefs.GetFloat(musicKey);

	}

	/// <summary>
	/// Saving right away writes the volume to disk, so it survives a crash.
	/// </summary>
	public static void SetMusicValue(float val)
	{
		
		PlayerPrefs.SetFloat(musicKey,val);
		PlayerPrefs.Save();
	}

	public static float GetSFXValue()
	{
		return PlayerPrefs.GetFloat(sfxKey);
		
	}
	
	public static void SetSFXValue(float val)
	{
		
		PlayerPrefs.SetFloat(sfxKey,val);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Maps the stored 0, 1 or 2 to high, medium or low. Any other stored value, including a
	/// missing key read as 0, falls back to high.
	/// </summary>
	public static Constants.Quality GetQuality()
	{
		int quality = GetValue(qualityKey);
		Constants.Quality qualityEnum = Constants.Quality.kQualityHigh;
		switch(quality)
		{
		case 0:
			qualityEnum = Constants.Quality.kQualityHigh;
			break;
		case 1:
			qualityEnum = Constants.Quality.kQualityMedium;
			break;
		case 2:
			qualityEnum = Constants.Quality.kQualityLow;
			break;
		}
		return qualityEnum;
	}

	/// <summary>
	/// Applies the choice to Unity at once and saves it. Texture limit 0, 1 or 2 drops that many
	/// mip levels, and shadow distance goes 50, 25 or 0. A value outside the three cases keeps full
	/// textures with distance 50 and stores -1, which GetQuality reads back as high.
	/// </summary>
	public static void SetQuality(Constants.Quality quality)
	{
		int qualityNum = -1;
		int texture = 0;
		int shadowDist = 50;
		switch(quality)
		{
		case Constants.Quality.kQualityHigh:
			qualityNum = 0;
			texture = 0;
			shadowDist = 50;
			break;
		case Constants.Quality.kQualityMedium:
			qualityNum = 1;
			texture = 1;
			shadowDist = 25;
			break;
		case Constants.Quality.kQualityLow:
			qualityNum = 2;
			texture = 2;
			shadowDist = 0;
			break;
		}
		QualitySettings.masterTextureLimit = texture;
		QualitySettings.shadowDistance = shadowDist;
		SetValue(qualityKey,qualityNum);
	}
	
	/// <summary>
	/// Round-robin over maxClips start clips. It returns the current index and stores the next one,
	/// wrapping at maxClips. With maxClips 4 the sequence is 0, 1, 2, 3, 0.
	/// </summary>
	public static int GetStartClipIndex(int maxClips)
	{
		int currentIndex = GetValue(startClipKey);
		int nextIndex = currentIndex;
		nextIndex++;
		if(nextIndex > maxClips - 1)
		{
			nextIndex = 0;
		}
		SetValue(startClipKey,nextIndex);
		return currentIndex;
	}

	/// <summary>
	/// Cycles the attack clip index through 0, 1 and 2, returning the value from before the
	/// advance.
	/// </summary>
	public static int GetAttackClipIndex()
	{
		int currentIndex = GetValue(attackClipKey);
		int nextIndex = currentIndex;
		nextIndex++;
		if(nextIndex > 2)
		{
			nextIndex = 0;
		}
		SetValue(attackClipKey,nextIndex);
		return currentIndex;
	}

	/// <summary>
	/// Stores the lay time as the current Unix seconds plus timeToDeduct, then derives and stores
	/// the hatch time from it. Both values are keyed by egg number with no separator.
	/// </summary>
	public static void SetEggLayTime(int eggNumber,int timeToDeduct = 0)
	{
		string key = eggTimeKey + eggNumber;
		int layTime = GetCurrentTime() + timeToDeduct;
		SetValue(key,layTime);
		SetEggHatchTime(eggNumber,layTime);
	}

	public static int GetEggLayTime(int eggNumber)
	{
		string key = eggTimeKey + eggNumber;
		return GetValue(key);
	}

	/// <summary>
	/// Hatch time is the lay time plus that egg's minutes times 60. For egg 2 laid at time T, hatch
	/// time is T + 2700. Egg numbers outside 1 to 4 add nothing, so they hatch at the lay time.
	/// </summary>
	public static void SetEggHatchTime(int eggNumber,int layTime)
	{
		string key = eggHatchTimeKey + eggNumber;
		int hatchTime = 0;
		switch(eggNumber)
		{
		case 1:
			hatchTime = egg1HatchTimeInMinutes;
			break;
		case 2:
			hatchTime = egg2HatchTimeInMinutes;
			break;
		case 3:
			hatchTime = egg3HatchTimeInMinutes;
			break;
		case 4:
			hatchTime = egg4HatchTimeInMinutes;
			break;
		}
		hatchTime *= 60;
		hatchTime += layTime;
		SetValue(key,hatchTime);
	}

	public static int GetEggHatchTime(int eggNumber)
	{
		string key = eggHatchTimeKey + eggNumber;
		return GetValue(key);
	}
	
	/// <summary>
	/// Any non-zero marker marks the egg as hatched, and GetEggHatched tests only for non-zero.
	/// </summary>
	public static void SetEggHatched(int eggNumber)
	{
		string key = eggHatchKey + eggNumber;
		SetValue(key,1345);
	}
	
	public static bool GetEggHatched(int eggNumber)
	{
		string key = eggHatchKey + eggNumber;
		int value = GetValue(key);
		if(value == 0)
		{
			return false;
		}
		return true;
	}



	public static int GetGamePlayCount()
	{
		return GetValue(gamePlayCountKey);
	}

	/// <summary>
	/// Read-add-write with no upper bound. The same pattern is used by UpdateRestartCount and
	/// SetRainCount.
	/// </summary>
	public static void UpdateGamePlayCount()
	{
		SetValue(gamePlayCountKey,GetGamePlayCount() + 1);
	}

	public static int GetRestartCount()
	{
		return GetValue(restartCountKey);
	}
	
	public static void UpdateRestartCount()
	{
		SetValue(restartCountKey,GetRestartCount() + 1);
	}

	/// <summary>
	/// Toggles the stored value between 0 and 1 on each call.
	/// </summary>
	public static void UpdateCombinationValue()
	{
		int value = GetCombinationValue();
		value ++;
		if(value > 1)
		{
			value = 0;
		}
		SetValue(Controller.combinationKey,value);
	}

	public static int GetCombinationValue()
	{
		return GetValue(Controller.combinationKey);
	}

	/// <summary>
	/// Kept only in memory, so the game type resets to its enum default on every launch.
	/// </summary>
	public static void SetGameType(Constants.GameType type)
	{
		gameType = type;
	}
	public static Constants.GameType GetGameType()
	{
		return gameType;
	}

	public static void SetBattleType(Constants.EnemyType type)
	{
		battleType = type;
	}

	public static Constants.EnemyType GetBattleType()
	{
		return battleType;
	}

	public static int GetDayTimeValue()
	{
		return GetValue(dayTimeKey);
	}

	/// <summary>
	/// Advances the day phase through 0, 1, 2, 3 and back to 0.
	/// </summary>
	public static void SetDayTimeValue()
	{
		int value = GetDayTimeValue();
		value++;
		if(value > 3)
		{
			value = 0;
		}
		SetValue(Controller.dayTimeKey,value);
	}

	public static int GetPlayerAttackType()
	{
		return GetValue(playerAttackKey);
	}

	/// <summary>
	/// Flips the stored attack type: 0 becomes 1, and any other value becomes 0.
	/// </summary>
	public static void SetPlayerAttackType()
	{
		int attackType = 0;
		if(Controller.GetValue(playerAttackKey) == 0)
		{
			attackType = 1;
		}
		SetValue(Controller.playerAttackKey,attackType);
	}

	public static int GetRainCount()
	{
		return GetValue(rainKey);
	}

	public static void SetRainCount()
	{
		SetValue(Controller.rainKey,GetValue(rainKey) + 1);
	}

	public static int GetRewardVideoValue()
	{
		return GetValue(rewardVideoKey);
	}

	/// <summary>
	/// The reward starts at 200 and grows by 100 with each video, up to 900.
	/// </summary>
	public static void UpdateRewardVideoValue()
	{
		int value = GetRewardVideoValue();
		// A stored 0 means the value was never set. The first-run path in Init calls this method,
		// so the value starts at 200 before any video is watched.
		if(value == 0)
		{
			value = 200;
		}
		else if(value < 900)
		{
			value += 100;
		}
		
		SetValue(Controller.rewardVideoKey,value);
	}

	public static int GetStrengthUpgradePrice()
	{
		return GetValue(strengthUpgradePrice);
	}

	public static int GetSpeedUpgradePrice()
	{
		return GetValue(speedUpgradePrice);
	}

	public static int GetAttackUpgradePrice()
	{
		return GetValue(attackUpgradePrice);
	}

	public static int GetStaminaUpgradePrice()
	{
		return GetValue(staminaUpgradePrice);
	}

	/// <summary>
	/// These return upgrade points from 1 to 10 worked out from the raw stat. With strength 860 the
	/// result is (860 - 800) / 20 + 1 = 4, and 10 is reached at strength 980.
	/// </summary>
	public static int GetStrengthPoints()
	{
		return GetPoints(Controller.GetStrength(),strengthIncreaseValue,strengthStartingValue);
	}
	public static int GetSpeedPoints()
	{
		return GetPoints(Controller.GetSpeed(),speedIncreaseValue,speedStartingValue);
	}
	public static int GetStaminaPoints()
	{
		return GetPoints(Controller.GetStamina(),staminaIncreaseValue,staminaStartingValue);
	}
	public static int GetAttackPoints()
	{
		return GetPoints(Controller.GetAttack(),attackIncreaseValue,attackStartingValue);
	}


	/// <summary>
	/// Adds one step to the stat and then doubles that stat's price. This method does not touch
	/// currency.
	/// </summary>
	public static void UpdateStrength()
	{
		SetStrength(Controller.strengthIncreaseValue + Controller.GetStrength());
		UpdateStrengthUpgradePrice();
	}

	public static void UpdateStamina()
	{
		SetStamina(Controller.staminaIncreaseValue + Controller.GetStamina());
		UpdateStaminaUpgradePrice();
	}

	public static void UpdateSpeed()
	{
		SetSpeed(Controller.speedIncreaseValue + Controller.GetSpeed());
		UpdateSpeedUpgradePrice();
	}

	public static void UpdateAttack()
	{
		SetAttack(Controller.attackIncreaseValue + Controller.GetAttack());
		UpdateAttackpgradePrice();
	}

	/// <summary>
	/// A string's hash that is the same in every run, so the keys built with it find their values
	/// again after a restart; the runtime's own string hash changes from run to run.
	/// </summary>
	static int StableHash(string text)
	{
		int hash = 0;
		foreach (char c in text)
		{
			hash = hash * 31 + c;
		}
		return hash;
	}

	/// <summary>
	/// Key layout: the key constant, its StableHash, then the number written twice, because an
	/// int's GetHashCode is the int itself. Type 3 ends in "33". Each kill type accumulates
	/// separately.
	/// </summary>
	public static void UpdateKills(int type,int units)
	{
		string key = killsKey + StableHash(killsKey) + type + type.GetHashCode();
		SetValue(key,units + GetValue(key));
	}
	/// <summary>
	/// Shares its key with IsAdventureUnlocked and GetLevelStars, so writing stars also marks the
	/// level unlocked, as long as the value is non-zero.
	/// </summary>
	public static void SetAventureStars(int level,int stars)
	{
		string key = levelKey + StableHash(levelKey) + level + level.GetHashCode();
		SetValue(key,stars);
	}

	/// <summary>
	/// Writes -1 only if the level is not already unlocked, so existing star counts are not
	/// overwritten. GetLevelStars therefore returns -1 for a level that is unlocked but has no
	/// stars yet.
	/// </summary>
	public static void UnlockAdventure(int level)
	{
		if(!IsAdventureUnlocked(level))
		{
			string key = levelKey + StableHash(levelKey) + level + level.GetHashCode();
			SetValue(key,-1);
		}
	}
	/// <summary>
	/// Level 1 is always open. Other levels are open when their stored value is non-zero, whether
	/// that is -1 or a star count.
	/// </summary>
	public static bool IsAdventureUnlocked(int level)
	{
		string key = levelKey + StableHash(levelKey) + level + level.GetHashCode();
		int star = GetValue(key);
		if(star != 0 || level == 1)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns whether all six mates are now found, even when this member was already unlocked
	/// before the call.
	/// </summary>
	public static bool UnlockFamilyMember(int num)
	{
		if(!IsFamilyMemberUnlocked(num))
		{
			string key = familyKey + StableHash(familyKey) + num + num.GetHashCode();
			SetValue(key,-1);
		}
		return AreAllMatesFound();
	}

	public static bool IsFamilyMemberUnlocked(int num)
	{
		string key = familyKey + StableHash(familyKey) + num + num.GetHashCode();
		int value = GetValue(key);
		if(value != 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Death marks use their own key family, separate from unlock marks, so a member can be both
	/// unlocked and killed.
	/// </summary>
	public static void KillFamilyMember(int num)
	{
		if(!IsFamilyMemberKilled(num))
		{
			string key = familyDeathKey + StableHash(familyDeathKey) + num + num.GetHashCode();
			SetValue(key,-1);
		}
	}
	public static bool IsFamilyMemberKilled(int num)
	{
		string key = familyDeathKey + StableHash(familyDeathKey) + num + num.GetHashCode();
		int value = GetValue(key);
		if(value != 0)
		{
			return true;
		}
		return false;
	}


	/// <summary>
	/// Marks the clan dead once and returns whether all four clans are now dead. Repeat calls still
	/// return the current all-clans result.
	/// </summary>
	public static bool KillEnemyClan(int num)
	{
		if(!IsEnemyClanKilled(num))
		{
			string key = enemyClanDeathKey + StableHash(enemyClanDeathKey) + num + num.GetHashCode();
			SetValue(key,-1);
		}
		return AreAllEnemyClansDefeated();
	}

	public static bool IsEnemyClanKilled(int num)
	{
		string key = enemyClanDeathKey + StableHash(enemyClanDeathKey) + num + num.GetHashCode();
		int value = GetValue(key);
		if(value != 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Records the first kill of a boss and runs the won-game check. It returns true only when this
	/// first kill completes the set, and a repeat kill returns false without side effects. The key
	/// contains the enum member's name, so renaming a member orphans its saved kill.
	/// </summary>
	public static bool KillBoss(Constants.EnemyBossType type)
	{
		if(!IsBossKilled(type))
		{
			string str = bossDeathKey + "_" + type.ToString();
			string key = str + StableHash(str);
			SetValue(key,-1);
			CheckForWonGame(Constants.BossCategory.kBossNormal);
			return AreAllBossesDefeated();
		}
		return false;
	}

	
	public static bool IsBossKilled(Constants.EnemyBossType type)
	{
		string str = bossDeathKey + "_" + type.ToString();
		string key = str + StableHash(str);
		int value = GetValue(key);
		if(value != 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Same flow as KillBoss, using the super-boss key prefix and the super-boss completion check.
	/// </summary>
	public static bool KillSuperBoss(Constants.EnemyBossType type)
	{
		if(!IsSuperBossKilled(type))
		{
			string str = superBossDeathKey + "_" + type.ToString();
			string key = str + StableHash(str);
			SetValue(key,-1);
			CheckForWonGame(Constants.BossCategory.kBossSuper);
			return AreAllSuperBossesDefeated();
		}
		return false;
	}
	
	
	public static bool IsSuperBossKilled(Constants.EnemyBossType type)
	{
		string str = superBossDeathKey + "_" + type.ToString();
		string key = str + StableHash(str);
		int value = GetValue(key);
		if(value != 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Does nothing when SharedController() tests false. Otherwise it announces a completed boss
	/// category and then asks IsGameWon, which reports a win only once ever.
	/// </summary>
	static void CheckForWonGame(Constants.BossCategory type)
	{
		if(GameController.SharedController())
		{
			// Bosses Boss Defeat Tip
			if(type == Constants.BossCategory.kBossNormal)
			{
				if(Controller.AreAllBossesDefeated())
				{
					GameController.SharedController().soundManager.PlayAllBossesDefeatSound();
					GameController.SharedController().ShowTipText("All Bosses have been Defeated!",3f);
				}
			}
			else
			{
				if(Controller.AreAllSuperBossesDefeated())
				{
					GameController.SharedController().soundManager.PlayAllBossesDefeatSound();
					GameController.SharedController().ShowTipText("All Super Bosses have been Defeated!",3f);
				}
			}

			if(IsGameWon())
			{
				GameController.SharedController().ShowGameWonAlert();
			}
		}
	}
	/// <summary>
	/// Acts as a one-time latch. The first call that finds all bosses, super bosses and clans
	/// defeated stores a marker and returns true, and every later call returns false even though
	/// the conditions still hold.
	/// </summary>
	public static bool IsGameWon()
	{
		bool bAns = (AreAllBossesDefeated() && AreAllSuperBossesDefeated() && AreAllEnemyClansDefeated());;
		if(bAns)
		{
			int value = GetValue(gameWonKey);
			if(value == 0)
			{
				SetValue(gameWonKey,123);
			}
			else
			{
				bAns = false;
			}
		}
		return bAns;
	}

	public static int GetLevelStars(int level)
	{
		string key = levelKey + StableHash(levelKey) + level + level.GetHashCode();
		return GetValue(key);
	}

	/// <summary>
	/// A points multiplier above 1 scales only gains, never losses. The balance is clamped at 0,
	/// and only gains add to the lifetime total that drives GetLevel. With multiplier 2, units 50
	/// adds 100 to both values. With units -300 and a balance of 200, the balance becomes 0.
	/// </summary>
	public static void UpdateCurrency(int units)
	{
		if(PointsMultiplayerController.GetMultiplayer() > 1)
		{
			if(units > 0)
			{
				units *= PointsMultiplayerController.GetMultiplayer();
			}
		}
		int currVal = units + GetCurrency();
		if(currVal < 0)
		{
			currVal = 0;
		}
		SetValue(currencyKey,currVal);
		if(units > 0)
		{
			SetValue(totalCurrencyKey,GetTotalCurrency() + units);
		}
	}

	/// <summary>
	/// Sums kill types 1 to 9 only.
	/// </summary>
	public static int GetTotalKills()
	{
		int sum = 0;
		for(int i = 1;i <= 9;++i)
		{
			sum += GetKills(i);
		}
		return sum;
	}

	public static int GetCurrency()
	{
		return GetValue(currencyKey);
	}
	
	public static int GetTotalCurrency()
	{
		return GetValue(totalCurrencyKey);
	}

	public static int GetKills(int type)
	{
		string key = killsKey + StableHash(killsKey) + type + type.GetHashCode();
		return GetValue(key);
		
	}

	/// <summary>
	/// Level equals floor((total / 1000) ^ (1 / 1.3)). A lifetime total of 5000 gives 5^0.769,
	/// about 3.45, so level 3.
	/// </summary>
	public static int GetLevel()
	{
		int totalCurrency = GetTotalCurrency();
		return (int)(Mathf.Floor(Mathf.Pow(totalCurrency/(float)levelIncrementScore,1f/exponent)));
	}

	/// <summary>
	/// Inverts the curve: 1000 * level^1.3. At level 3 this gives about 4171, and GetNextLevelValue
	/// gives about 6062 for level 4, which brackets the 5000 in the example above.
	/// </summary>
	public static int GetCurrentLevelValue()
	{
		return (int)Mathf.Floor(levelIncrementScore *  Mathf.Pow(GetLevel(),exponent));
	}

	public static int GetNextLevelValue()
	{
		return (int)Mathf.Floor(levelIncrementScore *  Mathf.Pow(GetLevel()+1,exponent));
	}

	/// <summary>
	/// Task flags and mini-task flags use separate prefixes. Mini-task keys join both numbers with
	/// "-", so task 1 mini 12 and task 11 mini 2 get different keys.
	/// </summary>
	public static bool IsTaskCompleted(int taskNumber)
	{
		int val = GetValue(taskKey + taskNumber);
		if(val == 0)
		{
			return false;
		}
		return true;
	}

	public static void CompleteTask(int taskNumber)
	{
		SetValue(taskKey + taskNumber,1234);
	}

	public static bool IsMiniTaskCompleted(int taskNumber, int miniTaskNumber)
	{
		int val = GetValue(miniTaskKey + taskNumber + "-" + miniTaskNumber);
		if(val == 0)
		{
			return false;
		}
		return true;
	}

	public static void CompleteMiniTask(int taskNumber,int miniTaskNumber)
	{
		SetValue(miniTaskKey + taskNumber + "-" + miniTaskNumber,1234);
	}

	/// <summary>
	/// Has a side effect: the first call stores a marker and returns true, and every later call
	/// returns false. Only Init should call it, or the first-run setup will be skipped.
	/// </summary>
	static bool IsFirstRun()
	{
		string value = KTPlayerPrefs.GetString(firstRunKey);
		if(value == null || value.Equals(string.Empty))
		{
			KTPlayerPrefs.SetString(firstRunKey,"asdlsdkasdsa");
			return true;
		}
		return false;
	}

	static void UpdateStrengthUpgradePrice()
	{
		DoubleAmount(strengthUpgradePrice,GetStrengthUpgradePrice());
	}
	
	static void UpdateStaminaUpgradePrice()
	{
		DoubleAmount(staminaUpgradePrice,GetStaminaUpgradePrice());
	}
	
	static void UpdateSpeedUpgradePrice()
	{
		DoubleAmount(speedUpgradePrice,GetSpeedUpgradePrice());
	} 
	
	static void UpdateAttackpgradePrice()
	{
		DoubleAmount(attackUpgradePrice,GetAttackUpgradePrice());
	}

	/// <summary>
	/// Subtracts the starting value, divides by the step using integer division and adds 1, then
	/// caps the result at 10. There is no lower cap.
	/// </summary>
	static int GetPoints(int currentValue, int increaseValue, int startingValue)
	{
		int diff = currentValue - startingValue;
		int points = (diff/increaseValue) + 1;
		if(points > 10)
		{
			points = 10;
		}
		return points;
	}

	/// <summary>
	/// A price of 0 means never set and becomes the starting price of 100. Otherwise the price
	/// doubles, so successive prices run 100, 200, 400 and so on.
	/// </summary>
	static void DoubleAmount(string key,int val)
	{
		if(val == 0)
		{
			SetValue(key,upgradesStartingPrice);
		}
		else
		{
			SetValue(key,val * 2);
		}
	}

	static void SetStrength(int units)
	{
		SetValue(strengthKey,units);
	}
	
	static void SetStamina(int units)
	{
		SetValue(staminaKey,units);
	}
	
	static void SetAttack(int units)
	{
		SetValue(attackKey,units);
	}
	
	static void SetSpeed(int units)
	{
		SetValue(speedKey,units);
	}
	
	/// <summary>
	/// Every int read and write in this class, apart from audio and a few direct calls, goes
	/// through these two helpers, so they are the single point to change the store.
	/// </summary>
	static void SetValue(string key,int val)
	{
		KTPlayerPrefs.SetInt(key,val);
	}

	static int GetValue(string key)
	{
		return KTPlayerPrefs.GetInt(key);
	}

	static void IncrementUnlockedWorker()
	{

	}
	static void IncrementUnlockedSolider()
	{
	}

	/// <summary>
	/// Runs its body once per session. On any platform, a remove-ads purchase sets isProVersion.
	/// Android and iPhone also turn off the starting ad, while other platforms keep it on. These
	/// values are settled before AdManager.Init runs. The first launch seeds the reward value, the
	/// four stats, the four upgrade prices (each 100) and the audio levels.
	/// </summary>
	public static void Init()
	{
		if(!isInitialized)
		{
			isInitialized = true;
			if (Application.platform == RuntimePlatform.Android) {
				isProVersion = false;
				canPlayStartingAd = false;
			}
			else if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
				isProVersion = false;
				canPlayStartingAd = false;
				if(IsRemoveAdsPurchased())
				{
					isProVersion = true;
				}
			}
			if(IsRemoveAdsPurchased())
			{
				isProVersion = true;
			}

			AdManager.Init();

			if(IsFirstRun())
			{
				UpdateRewardVideoValue();

				SetStrength(strengthStartingValue);
				SetSpeed(speedStartingValue);
				SetStamina(staminaStartingValue);
				SetAttack(attackStartingValue);

				UpdateSpeedUpgradePrice();
				UpdateStrengthUpgradePrice();
				UpdateStaminaUpgradePrice();
				UpdateAttackpgradePrice();

				SetMusicValue(0.8f);
				SetSFXValue(1.0f);

			}
		}
	}

	public static int GetStrength()
	{
		return GetValue(strengthKey);
	}

	public static int GetAttack()
	{
		return GetValue(attackKey);
	}

	static int GetStamina()
	{
		return GetValue(staminaKey);
	}

	public static int GetSpeed()
	{
		return GetValue(speedKey);
	}

	/// <summary>
	/// Whole seconds since the Unix epoch in UTC. Egg lay and hatch times are stored in this unit.
	/// </summary>
	public static int GetCurrentTime()
	{
		DateTime epochStart = new System.DateTime(1970, 1, 1, 0,0,0, System.DateTimeKind.Utc);
		return (int) (System.DateTime.UtcNow - epochStart).TotalSeconds;
	}

	/// <summary>
	/// Returns a record with empty strings, one-element arrays holding default values, zero money
	/// and value, and kExtraNone.
	/// </summary>
	public static Constants.AdventuresData GetAdventuresData()
	{
		string message = string.Empty;
		string enemyTypeName = string.Empty;
		int[] enemyTypeUnits = new int[1];
		int money = 0;
		int extraValue = 0;
		Constants.EnemyType[] unlockTypes = new Constants.EnemyType[1];
		Constants.ExtraType extraType = Constants.ExtraType.kExtraNone;

		return new Constants.AdventuresData(message,enemyTypeName,enemyTypeUnits,money,unlockTypes,extraType,extraValue);
	}

	/// <summary>
	/// Strips "iPhone OS " and parses only the first character, so "iPhone OS 9.3" gives 9. If
	/// parsing fails, TryParse sets the output to 0, so the method returns 0 rather than -1.
	/// </summary>
	public static float GetiOSVersion()
	{
		var iOSVersion = -1f;
		var str = SystemInfo.operatingSystem.Replace("iPhone OS ", "");
		
		float.TryParse(str.Substring(0, 1), out iOSVersion);
		return iOSVersion;

	}
	/// <summary>
	/// Extension method that copies state from other into comp. It returns null when their runtime
	/// types differ. Writable properties are copied first, and any exceptions they throw are
	/// swallowed. Then every declared instance field, public and non-public, is copied.
	/// DeclaredOnly limits both steps to members of the exact type, not its base classes.
	/// </summary>
	public static T GetCopyOf<T>(this Component comp, T other) where T : Component
	{
		Type type = comp.GetType();
		if (type != other.GetType()) return null; // type mis-match
		BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Default | BindingFlags.DeclaredOnly;
		PropertyInfo[] pinfos = type.GetProperties(flags);
		foreach (var pinfo in pinfos) {
			if (pinfo.CanWrite) {
				try {
					pinfo.SetValue(comp, pinfo.GetValue(other, null), null);
				}
				catch { }
			}
		}
		FieldInfo[] finfos = type.GetFields(flags);
		foreach (var finfo in finfos) {
			finfo.SetValue(comp, finfo.GetValue(other));
		}
		return comp as T;
	}

	/// <summary>
	/// These rebuild the same keys the kill methods use and write 0, which the readers treat as not
	/// killed.
	/// </summary>
	static void ResetEnemyClan(int num){
		string key = enemyClanDeathKey + StableHash(enemyClanDeathKey) + num + num.GetHashCode();
		SetValue(key,0);
	}
	static void ResetBoss(Constants.EnemyBossType type){
		string str = bossDeathKey + "_" + type.ToString();
		string key = str + StableHash(str);
		SetValue(key,0);
	}
	
	static void ResetSuperBoss(Constants.EnemyBossType type){
		string str = superBossDeathKey + "_" + type.ToString();
		string key = str + StableHash(str);
		SetValue(key,0);
	}
	
	/// <summary>
	/// Clears clans 1 to 4 and every boss and super-boss record, including enum value 0. The
	/// game-won marker is left as it is, so IsGameWon will not report a win again after a reset.
	/// </summary>
	public static void ResetAllBosses(){
		for(int i=1;i<=4;i++){
			ResetEnemyClan(i);
		}
		var bossTypes = Enum.GetValues(typeof(Constants.EnemyBossType));
		foreach(Constants.EnemyBossType enemyType in bossTypes)
		{
			ResetBoss(enemyType);
			ResetSuperBoss(enemyType);
		}
	}

	/// <summary>
	/// Stores the enum's integer value and casts it back on read. A missing key reads as enum value
	/// 0.
	/// </summary>
	public static void SetUnlockBoss(Constants.EnemyBossType type)
	{
		KTPlayerPrefs.SetInt(unlockBossKey,(int)type);
	}

	public static Constants.EnemyBossType GetUnlockBoss()
	{
		return (Constants.EnemyBossType)KTPlayerPrefs.GetInt(unlockBossKey);
	}

	public static void SetUnlockClanBoss(int num)
	{
		KTPlayerPrefs.SetInt(unlockClanBossKey,num);
	}
	
	public static int GetUnlockClanBoss()
	{
		return KTPlayerPrefs.GetInt(unlockClanBossKey);
	}

	/// <summary>
	/// The death position goes through PlayerPrefsX rather than KTPlayerPrefs.
	/// </summary>
	public static void SetDeathPosition(Vector3 pos)
	{
		PlayerPrefsX.SetVector3(deathPosKey,pos);
	}

	public static Vector3 GetDeathPosition()
	{
		return PlayerPrefsX.GetVector3(deathPosKey);
	}

	public static void UnlockSpawnPoint(int number)
	{
		KTPlayerPrefs.SetInt(spawnPointKey + "_" + number, 1212);
	}

	public static bool IsSpawnPointUnlocked(int number)
	{
		int flag = KTPlayerPrefs.GetInt(spawnPointKey + "_" + number);
		if(flag == 0){
			return false;
		}
		return true;
	}
}
