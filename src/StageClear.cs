using System;
using System.Collections.Generic;

/// <summary>
/// ステージクリア情報
/// </summary>
[Serializable]
public class StageStar
{
    // ステージ番号
    public int stageNo;
    // スターの獲得数
    public int starCount;

    /// <summary>
    /// コンストラクタ。
    /// </summary>
    /// <param name="stageNo">ステージ番号</param>
    /// <param name="starCount">スターの数</param>
    public StageStar(int stageNo, int starCount = 0)
    {
        this.stageNo = stageNo;
        this.starCount = starCount;
    }
}

/// <summary>
/// ステージクリアデータ。
/// </summary>
[Serializable]
public class MapStageClear
{
    // ドメインのID
    public string mapStageId;
    // クリアしたステージの番号
    public int clearNo;
    // 現在のステージ番号
    public int nowNo;

    // ステージクリア情報
    public List<StageStar> starCounts;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="id">ドメインのid</param>
    /// <param name="clearNo">クリア番号</param>
    /// <param name="nowNo">現在のNo</param>
    public MapStageClear(string id, int clearNo, int nowNo)
    {
        mapStageId = id;
        this.clearNo = clearNo;
        this.nowNo = nowNo;
    }

    /// <summary>
    /// ステージ番号から獲得出来たStarのClear情報を取得する
    /// </summary>
    /// <param name="stageNo">ステージ番号</param>
    /// <returns>ステージクリア情報</returns>
    public StageStar GetStar(int stageNo)
    {
        // With no list yet or an empty one, every stage reads as having no record and the caller
        // gets null rather than a zero-star entry.
        if (starCounts == null || starCounts.Count == 0)
        {
            return null;
        }

        // Only the first entry with this stage number is returned; SetStar keeps at most one per
        // stage by updating in place.
        return starCounts.Find(c => c.stageNo == stageNo);
    }

    /// <summary>
    /// ステージ番号に対してStar数を設定する。
    /// </summary>
    /// <param name="stageNo">ステージ番号</param>
    /// <param name="count">スターの数</param>
    public void SetStar(int stageNo, int count)
    {
        // The list stays null until the first star is set, so deserialized or freshly constructed
        // data may carry no list at all.
        if (starCounts == null)
        {
            starCounts = new List<StageStar>();
        }

        var target = starCounts.Find(c => c.stageNo == stageNo);

        // A stage seen for the first time gets a new entry; otherwise the count is overwritten,
        // not added to, so a lower count replaces a higher one.
        if (target == null)
        {
            starCounts.Add(new StageStar(stageNo, count));
        }
        else
        {
            target.starCount = count;
        }
    }
}

/// <summary>
/// ステージクリアリスト
/// </summary>
[Serializable]
public class MapStageClearList
{
    /// <summary>
    /// Initialized here so an empty save still yields an empty list rather than null.
    /// </summary>
    public List<MapStageClear> mapStageClear = new List<MapStageClear>();
}
