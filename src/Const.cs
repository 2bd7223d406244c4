/// <summary>
/// Gathers shared string constants so every caller uses the same spelling: names starting with pref
/// hold key strings for stored settings, progress and purchases, and the rest are leaderboard
/// identifiers for Android and iOS in endless and speed variants numbered 4, 5 and 7.
/// </summary>
public class Const
{
    public const string prefMapStageClear = "MapStageClear";

    // Audio
    public const string prefBgmVolume = "BgmVolume";

    // Mode
    public const string prefMode = "Mode";
    public const string prefColCount = "ColCount";
    public const string prefHighScore = "HighScore";
    public const string prefHighLevel = "HighLevel";
    public const string prefTutorial = "Tutorial";
    public const string prefPlayCount = "PlayCount";
    /// <summary>
    /// The constant's name and its string differ here, so a search for the stored key must look for
    /// PlayTime.
    /// </summary>
    public const string prefTotalPlayTime = "PlayTime";
    public const string prefSave = "Save";
    public const string prefGimmickTutorial = "GimmickTutorial";

    public const string prefNumberDesign = "NumberDesign";

    // Item
    public const string prefCoinCount = "CoinCount";
    public const string prefInventory = "Inventory";

    // IAP
    public const string prefNoAds = "NoAds";

    // LeaderBoard
    public const string androidEndless4LeaderBoardId = "ANDROID_ENDLESS4_LEADERBOARD_ID";
    /// <summary>
    /// Each Android identifier matches the iOS identifier below with the same mode and number, so a
    /// lookup has to choose the set by platform.
    /// </summary>
    public const string androidSpeed4LeaderBoardId = "ANDROID_SPEED4_LEADERBOARD_ID";
    public const string androidEndless5LeaderBoardId = "ANDROID_ENDLESS5_LEADERBOARD_ID";
    public const string androidSpeed5LeaderBoardId = "ANDROID_SPEED5_LEADERBOARD_ID";
    public const string androidEndless7LeaderBoardId = "ANDROID_ENDLESS7_LEADERBOARD_ID";
    public const string androidSpeed7LeaderBoardId = "ANDROID_SPEED7_LEADERBOARD_ID";

    /// <summary>
    /// The iOS identifiers share one prefix, then the mode and number in lowercase.
    /// </summary>
    public const string iosEndless4LeaderBoardId = "addition_endless4";
    public const string iosSpeed4LeaderBoardId = "addition_speed4";
    public const string iosEndless5LeaderBoardId = "addition_endless5";
    public const string iosSpeed5LeaderBoardId = "addition_speed5";
    public const string iosEndless7LeaderBoardId = "addition_endless7";
    public const string iosSpeed7LeaderBoardId = "addition_speed7";
}
