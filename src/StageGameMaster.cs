/*
 * Runs one map-mode stage on top of GameMaster. Awake picks the stage entry from MapList by the
 * selected map and stage, and Start turns its conditions into a starting level, up to four colour
 * delete missions, star thresholds and a turn limit. During play, match checks flow from AllCheck
 * through CheckXY and CheckMatchSum into deletion, obstacle damage, mission counts and points.
 * Points pass through GetPoint into SetStarCount, which pays coins only for stars above
 * preStarCount. At the finish, Judge's isClear decides between the clear and game-over panels. On
 * the clear path, LeftTurnCountBonus turns unused turns into points and then saves progress as
 * JSON under the PlayerPrefs key "MapStageClear".
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class StageGameMaster : GameMaster
{
    /// <summary>
    /// Set once in Awake from MapStageController.mapId and selectedStageNo. Its conditions drive
    /// the goal, star thresholds, turn limit, missions and default squares.
    /// </summary>
    private NormalMapStage stage;
    /// <summary>
    /// Written only by Judge, and only ever set to true in this class. JudgeFinish reads it to
    /// choose between Clear and GameOver.
    /// </summary>
    private bool isClear = false;
    public GameObject clearPanel;
    public GameObject clearPanelContent;
    public GameObject gameoverPanel;
    public GameObject gameoverPanelContent;
    public Animator clearanim;
    public GameObject randomChangeSquare;
    public GameObject moveSquare;
    public GameObject exchangeSquare;
    public GameObject fallSquare;
    public GameObject dynamite;

    public Text goalText;
    public Image starBar;
    public Sprite[] starSprite;
    public Image[] starSrs;
    public GameObject[] starPos;
    public Text stageNoText;
    public Text clearStageNoText;
    public Text gameoverStageNoText;
    public Text missionStageNoText;
    public Text[] missionNumbersText;
    public Image[] RStars;
    /// <summary>
    /// Star count from 0 to 3. SetStarCount only raises it as the score passes starPoints, and
    /// DispStar draws that many filled stars.
    /// </summary>
    private int starCount;
    public GameObject clearBall;
    /// <summary>
    /// Colour numbers for the four mission slots, taken from RandomiseColor in Start. Slot i pairs
    /// with missionTargetvalue[i] and deleteCounts[i], and CheckDeletecount compares a deleted
    /// piece's number against each entry.
    /// </summary>
    public int[] missionTargetColor = new int[4];
    /// <summary>
    /// Required delete count per slot. A value of 0 hides that slot's UI in SetFirstNormas, and
    /// Judge treats it as met, since deleteCounts never drop below 0.
    /// </summary>
    private int[] missionTargetvalue = new int[4];
    /// <summary>
    /// Raised by RenderLine once per target piece in a deleted line. A TARGET stage clears when it
    /// reaches conditions.value.
    /// </summary>
    private int targetCount;
    public Text targetCountText;
    private int target;
    /// <summary>
    /// Pieces deleted per mission slot. Awake resets it to 0, SaveHeader stores it and SetAll
    /// restores it from a save.
    /// </summary>
    public int[] deleteCounts = new int[4];
    /// <summary>
    /// Coins paid by FirstClear when a stage beyond the saved clearNo is cleared.
    /// </summary>
    private int clearReward = 10;

    public GameObject deleteCountIcon;
    public Transform deleteCountContent;
    public Sprite deleteCountSprite;
    /// <summary>
    /// Icons built by InitializeDeleteIcons, one per conditions.value. DeleteCountUp changes their
    /// sprites starting from the last one.
    /// </summary>
    private List<GameObject> deleteCountIcons = new List<GameObject>();

    public Text turnLimitTxt;
    public GameObject turnLimitEffect;
    /// <summary>
    /// Set true by the bonus loop in LeftTurnCountBonus. While it is true, holding the mouse button
    /// makes Update set skipBonusCounting, which drops the per-frame waits so the rest of the bonus
    /// is added at once. Neither flag is reset in this class.
    /// </summary>
    private bool isBonusCounting = false;
    private bool skipBonusCounting = false;

    public GameObject tutorialPanel;
    /// <summary>
    /// Highest star count already paid for. SetStarCount pays coins only when starCount rises above
    /// it. Start and SetAll raise it to the saved best or the restored count so stars are not paid
    /// twice.
    /// </summary>
    private int preStarCount;

    void Awake()
    {
        // The board is 5 by 5. AllCheck's loops, the bounds in CheckMatchSum and its recursion
        // depth cap all use this value.
        colCount = 5;
        mode = 0;
        // Mission counts start from zero. SetAll overwrites them when a saved game is resumed.
        for (int i = 0; i < 4; i++)
        {
            deleteCounts[i] = 0;
        }

        var mapList = new MapList();
        //load stage const data from mapListJson class
        if (MapStageController.stageLength <= 0)
        {
            MapStageController.stageLength = mapList.maps[0].stages.Length;
        }
        // Picks the map whose mapId matches, then indexes its stages by selectedStageNo. If no map
        // matches, Array.Find returns null and the access throws. If the entry is not a
        // NormalMapStage, the cast throws InvalidCastException.
        stage = (NormalMapStage)Array.Find(mapList.maps, c => c.mapId == MapStageController.mapId).stages[MapStageController.selectedStageNo];
        // The clear ball and all three panels start hidden. Only DispClearPanel, DispGameOverPanel
        // and StartGame show them.
        clearBall.SetActive(false);

        clearPanel.SetActive(false);
        gameoverPanel.SetActive(false);
        tutorialPanel.SetActive(false);

        // Looked up once here. It plays the star, finish, fail and erase sounds used throughout
        // this class.
        seC = FindObjectOfType<SeController>();
    }

    // Use this for initialization
    protected override void Start()
    {
        // Logs the first six entries of RandomiseColor, the table that the mission colours and
        // GetSetNum index into.
        for (int i = 0; i < 6; i++)
        {
            Debug.Log(RandomiseColor[i]);
        }

        // DispCondition runs before base.Start. It sets up the goal text, star markers, stage
        // labels, delete icons and turn-limit text from the stage data.
        DispCondition();

        base.Start();
        // Both MAKE_NUMBER and DELETE_COUNT start below the goal: for example, conditions.value 8
        // gives level 3 before SetLevel applies it.
        if (stage.conditions.type == Conditions.CLEAR_TYPE.MAKE_NUMBER)
        {
            level = stage.conditions.value - 5;
            SetLevel(false);
        }
        else if (stage.conditions.type == Conditions.CLEAR_TYPE.DELETE_COUNT)
        {
            level = stage.conditions.value - 5;
            SetLevel(false);
            // Stage data names a slot in RandomiseColor rather than a number, so the actual
            // mission colour follows that table. The other clear types leave every
            // missionTargetvalue at 0, so all mission slots stay hidden.
            missionTargetColor[0] = RandomiseColor[stage.conditions.normacolorA];
            missionTargetColor[1] = RandomiseColor[stage.conditions.normacolorB];
            missionTargetColor[2] = RandomiseColor[stage.conditions.normacolorC];
            missionTargetColor[3] = RandomiseColor[stage.conditions.normacolorD];
            missionTargetvalue[0] = stage.conditions.normavalueA;
            missionTargetvalue[1] = stage.conditions.normavalueB;
            missionTargetvalue[2] = stage.conditions.normavalueC;
            missionTargetvalue[3] = stage.conditions.normavalueD;
        }

        SetStarCount();
        DispStar();

        // This loads the saved best only after the first SetStarCount. From here on, stars only
        // pay coins when they beat the saved best and the stars a resumed game already paid.
        preStarCount = Mathf.Max(preStarCount, GetPreStarCount());

        // SetFirstNormas reads the mission arrays filled above, so it has to run after them.
        // SetNormaText then writes the remaining count for each slot.
        SetFirstNormas();
        DispNorma();
        SetNormaText();
    }

    /// <summary>
    /// Returns the best saved star count for the selected stage. It returns 0 when there is no
    /// saved list, when this map has no record, when the stage is past the map's clearNo, or when
    /// no star entry exists.
    /// </summary>
    private int GetPreStarCount()
    {
        MapStageClearList clearList = LoadStageClearList();
        if (clearList == null)
        {
            return 0;
        }

        MapStageClear clear = clearList.mapStageClear.Find(c => c.mapStageId == MapStageController.mapId);
        if (clearList.mapStageClear.Count == 0 || clear == null)
        {
            return 0;
        }

        // clearNo holds the highest cleared stage index for the map, as written by
        // SaveStageClearNo. For example, clearNo 4 with stage 6 selected returns 0.
        if (clear.clearNo < MapStageController.selectedStageNo)
        {
            return 0;
        }


        StageStar star = clear.GetStar(MapStageController.selectedStageNo);
        if (star != null)
        {
            return star.starCount;
        }

        return 0;
    }

    /// <summary>
    /// Entry point once the tutorial panel is done. It starts play directly without calling
    /// base.StartGame, and it stores the "Tutorial" key so StartGame skips the panel on later runs.
    /// </summary>
    public void StartGameAfterTutorial()
    {
        isPlaying = true;
        PlayerPrefs.SetInt("Tutorial", 1);
    }

    /// <summary>
    /// Builds the next group shown in a reserve square. The group has 3 numbers when a uniform roll
    /// in 0 to 1 is at or below group3Rate, otherwise 2. For example, a group3Rate of 0.25 gives
    /// about one group in four with 3 numbers.
    /// </summary>
    public override void CreateNumberGroup(ReserveSquareController rsc)
    {
        GameObject numberGroupObj = Instantiate(numberGroup);
        float rand = UnityEngine.Random.Range(0f, 1f);
        int num = 2;
        if (rand <= stage.conditions.group3Rate)
        {
            num = 3;
        }

        // Integer Random.Range excludes the upper bound, so this is 0 or 1. The same flag is
        // passed for every number in the group.
        int switchNum = UnityEngine.Random.Range(0, 2);
        numberGroupObj.transform.SetParent(rsc.transform, false);
        for (int i = 0; i < num; i++)
        {
            numberGroupObj.GetComponent<NumberGroupController>().AddNumber(CreateNumber(rsc), switchNum == 0);
        }

        // Shrinks the group to 0.7 scale inside the reserve square.
        numberGroupObj.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
        rsc.SetNumberGroup(numberGroupObj.GetComponent<NumberGroupController>());
    }

    /// <summary>
    /// Without the "Tutorial" key, base.StartGame is not run. The panel appears after 1.5 seconds,
    /// and StartGameAfterTutorial is what sets isPlaying.
    /// </summary>
    protected override IEnumerator StartGame()
    {
        if (PlayerPrefs.HasKey("Tutorial"))
        {
            yield return base.StartGame();
        }
        else
        {
            yield return new WaitForSeconds(1.5f);

            tutorialPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Fills in the static stage UI. DispCondition is called from both Start and SetAll.
    /// </summary>
    private void DispCondition()
    {
        goalText.text = "Level " + stage.conditions.value;
        // Places the first two star markers along the bar as a fraction of the third threshold,
        // plus 2 units. For example, a bar 300 wide with starPoints 1000, 2000 and 4000 puts them
        // at 77 and 152.
        float barWidth = starBar.GetComponent<RectTransform>().sizeDelta.x;
        starPos[0].GetComponent<RectTransform>().anchoredPosition = new Vector2(
            barWidth * ((float)stage.conditions.starPoints[0] / stage.conditions.starPoints[2]) + 2f, 0f);
        starPos[1].GetComponent<RectTransform>().anchoredPosition = new Vector2(
            barWidth * ((float)stage.conditions.starPoints[1] / stage.conditions.starPoints[2]) + 2f, 0f);
        // The label shows the stage number one-based: selectedStageNo 0 is shown as stage 1. The
        // same text goes on all four panels.
        stageNoText.text = "第" + (MapStageController.selectedStageNo + 1).ToString() + "面";
        clearStageNoText.text = "第" + (MapStageController.selectedStageNo + 1).ToString() + "面";
        gameoverStageNoText.text = "第" + (MapStageController.selectedStageNo + 1).ToString() + "面";
        missionStageNoText.text = "第" + (MapStageController.selectedStageNo + 1).ToString() + "面";
        InitializeDeleteIcons();
        DispTurnLimit();
    }

    /// <summary>
    /// Destroys earlier icons and clears the list first, so repeated calls don't pile up. SetAll
    /// reaches this twice, once through DispCondition and once directly.
    /// </summary>
    private void InitializeDeleteIcons()
    {
        foreach (var icon in deleteCountIcons)
        {
            Destroy(icon);
        }

        deleteCountIcons.Clear();

        // One icon per conditions.value, the same number the goal text shows as the level.
        var iconCount = stage.conditions.value;
        for (var i = 0; i < iconCount; i++)
        {
            var icon = Instantiate(deleteCountIcon);
            icon.transform.SetParent(deleteCountContent, false);
            deleteCountIcons.Add(icon);
        }
    }

    /// <summary>
    /// The default squares replace or fill squares that base.CreateBoard has just made, so they
    /// must come after it.
    /// </summary>
    protected override void CreateBoard()
    {
        base.CreateBoard();
        CreateDefaultSquares();
    }

    /// <summary>
    /// Builds each gimmick listed in the stage data. The first time a gimmick type appears, a
    /// tutorial for it is shown. The PlayerPrefs key "GimmickTutorial" plus the type name is
    /// written before the tutorial is shown, so each one shows only once per device.
    /// </summary>
    private void CreateDefaultSquares()
    {
        foreach (DefaultSquare d in stage.conditions.defaultSquares)
        {
            switch (d.type)
            {
                case DefaultSquare.SQUARE_TYPE.NORMAL_NUMBER:
                    CreateNumber(d.value, GetSquare(d.X, d.Y), d.isTarget);
                    break;
                case DefaultSquare.SQUARE_TYPE.STONE:
                    // Only STONE also requires the game not to be finished before its tutorial is
                    // shown.
                    if (!PlayerPrefs.HasKey("GimmickTutorial" + DefaultSquare.SQUARE_TYPE.STONE.ToString()) && !isFinished)
                    {
                        PlayerPrefs.SetInt("GimmickTutorial" + DefaultSquare.SQUARE_TYPE.STONE.ToString(), 1);
                        DispGimmickTutorial(DefaultSquare.SQUARE_TYPE.STONE);
                    }
                    CreateObstacle(d.value, GetSquare(d.X, d.Y), NumberController.NUMBER_TYPE.OBSTACLE, d.isTarget);
                    break;
                case DefaultSquare.SQUARE_TYPE.NOT_BREAK_STONE:
                    if (!PlayerPrefs.HasKey("GimmickTutorial" + d.type.ToString()))
                    {
                        PlayerPrefs.SetInt("GimmickTutorial" + d.type.ToString(), 1);
                        DispGimmickTutorial(d.type);
                    }
                    // Unlike a plain stone, the obstacle value is fixed at 99 instead of using
                    // d.value.
                    CreateObstacle(99, GetSquare(d.X, d.Y), NumberController.NUMBER_TYPE.OBSTACLE, d.isTarget);
                    break;
                case DefaultSquare.SQUARE_TYPE.RANDOM_CHANGE:
                    if (!PlayerPrefs.HasKey("GimmickTutorial" + d.type.ToString()))
                    {
                        PlayerPrefs.SetInt("GimmickTutorial" + d.type.ToString(), 1);
                        DispGimmickTutorial(d.type);
                    }
                    CreateRandomChangeSquare(GetSquare(d.X, d.Y));
                    break;
                case DefaultSquare.SQUARE_TYPE.MOVE:
                    if (!PlayerPrefs.HasKey("GimmickTutorial" + d.type.ToString()))
                    {
                        PlayerPrefs.SetInt("GimmickTutorial" + d.type.ToString(), 1);
                        DispGimmickTutorial(d.type);
                    }
                    CreateMoveSquare(d.value, GetSquare(d.X, d.Y));
                    break;
                case DefaultSquare.SQUARE_TYPE.EXCHANGE:
                    if (!PlayerPrefs.HasKey("GimmickTutorial" + d.type.ToString()))
                    {
                        PlayerPrefs.SetInt("GimmickTutorial" + d.type.ToString(), 1);
                        DispGimmickTutorial(d.type);
                    }
                    CreateExchangeSquare(GetSquare(d.X, d.Y));
                    break;
                case DefaultSquare.SQUARE_TYPE.FALL:
                    if (!PlayerPrefs.HasKey("GimmickTutorial" + d.type.ToString()))
                    {
                        PlayerPrefs.SetInt("GimmickTutorial" + d.type.ToString(), 1);
                        DispGimmickTutorial(d.type);
                    }
                    CreateFallSquare(GetSquare(d.X, d.Y));
                    break;
                case DefaultSquare.SQUARE_TYPE.DYNAMITE:
                    if (!PlayerPrefs.HasKey("GimmickTutorial" + d.type.ToString()))
                    {
                        PlayerPrefs.SetInt("GimmickTutorial" + d.type.ToString(), 1);
                        DispGimmickTutorial(d.type);
                    }
                    CreateDynamite(d.value, GetSquare(d.X, d.Y));
                    break;
            }
        }
    }

    /// <summary>
    /// Sends DYNAMITE to this class's own prefab and leaves every other obstacle type to the base.
    /// </summary>
    protected override NumberController CreateObstacle(int num, SquareController sc, NumberController.NUMBER_TYPE type, bool isTarget)
    {
        if (type == NumberController.NUMBER_TYPE.DYNAMITE)
        {
            return CreateDynamite(num, sc, type, isTarget);
        }
        else
        {
            return base.CreateObstacle(num, sc, type, isTarget);
        }
    }

    /// <summary>
    /// Builds a dynamite piece on the square with the given type and target flag. It registers the
    /// piece in numbersInBoard, so STONE_BREAK judging and ClearStartSc see it. Its BoxCollider2D
    /// is turned off.
    /// </summary>
    private NumberController CreateDynamite(int num, SquareController sc, NumberController.NUMBER_TYPE type, bool isTarget)
    {
        GameObject obj = Instantiate(dynamite);
        obj.transform.SetParent(sc.transform, false);
        obj.transform.localScale = Vector2.one;
        obj.GetComponent<BoxCollider2D>().enabled = false;
        NumberController numC = obj.GetComponent<NumberController>();
        numC.Type = type;
        numC.SetNumber(num);
        numC.X = sc.X;
        numC.Y = sc.Y;
        numC.SetTarget(isTarget);

        numbersInBoard.Add(numC);

        sc.SetNumber(numC, false, true);
        return numC;
    }

    /// <summary>
    /// Updates isClear for the stage's clear type. It returns true only while base.Judge holds, the
    /// stage isn't cleared and turns remain. For example, turnLimit 20 at turnCount 20 returns
    /// false.
    /// </summary>
    protected override bool Judge()
    {
        switch (stage.conditions.type)
        {
            case Conditions.CLEAR_TYPE.LEVEL:
                if (level >= stage.conditions.value)
                {
                    isClear = true;
                }
                break;
            // MAKE_NUMBER never sets isClear in this method.
            case Conditions.CLEAR_TYPE.MAKE_NUMBER:
                break;
            // Clears once no piece in numbersInBoard still has its target flag. RenderLine clears
            // that flag on deleted pieces, and an empty list also counts as cleared.
            case Conditions.CLEAR_TYPE.STONE_BREAK:
                isClear = true;
                foreach (NumberController nc in numbersInBoard)
                {
                    if (nc.GetTarget())
                    {
                        isClear = false;
                        break;
                    }
                }
                break;
            case Conditions.CLEAR_TYPE.TARGET:
                if (targetCount >= stage.conditions.value)
                {
                    isClear = true;
                }
                break;
            case Conditions.CLEAR_TYPE.DELETE_COUNT:
                // All four slots must be met, and unused slots have a target of 0, so they always
                // pass.
                if (deleteCounts[0] >= missionTargetvalue[0] && deleteCounts[1] >= missionTargetvalue[1] &&
                    deleteCounts[2] >= missionTargetvalue[2] && deleteCounts[3] >= missionTargetvalue[3])
                {
                    isClear = true;
                }
                break;
        }

        return base.Judge() && !isClear && stage.conditions.turnLimit > turnCount;
    }

    /// <summary>
    /// Formats with thousands separators, so 12345 is shown as "12,345". Stars are then rechecked
    /// on every point gain, including the small bonus chunks.
    /// </summary>
    public override void GetPoint(int point)
    {
        score += point;
        scoreText.text = score.ToString("#,##0");
        SetStarCount();
        DispStar();
    }

    /// <summary>
    /// Overridden with an empty body, so the base high-score display does nothing in stage mode.
    /// </summary>
    protected override void DispHighScore()
    {
    }

    /// <summary>
    /// Resets all three stars to the empty sprite, then fills the first starCount of them.
    /// fillAmount is the score over the third threshold, clamped by Unity to 0–1. For example, 3000
    /// over 4000 gives 0.75.
    /// </summary>
    private void DispStar()
    {
        for (int i = 0; i < 3; i++)
        {
            starSrs[i].sprite = starSprite[0];
        }

        for (int i = 0; i < starCount; i++)
        {
            starSrs[i].sprite = starSprite[1];
        }

        starBar.fillAmount = (float)score / stage.conditions.starPoints[2];
    }
    /// <summary>
    /// The checks go upward, so the highest threshold reached wins: with 1000, 2000 and 4000, a
    /// score of 2500 gives 2. Coins are paid for the new total, not the difference. Going from 1
    /// star to 2 pays 10 on top of the earlier 5, while jumping from 0 to 3 in one call pays only
    /// 20.
    /// </summary>
    private void SetStarCount()
    {
        if (score >= stage.conditions.starPoints[0]) starCount = 1;
        if (score >= stage.conditions.starPoints[1]) starCount = 2;
        if (score >= stage.conditions.starPoints[2]) starCount = 3;
        if (preStarCount < starCount)
        {
            seC.PlayStarSe();
            GetCoin(GetStarCoin(starCount));
            preStarCount = starCount;
        }
    }

    /// <summary>
    /// Logs the result through GAManager before branching on isClear.
    /// </summary>
    protected override void JudgeFinish()
    {
        finishPanel.SetActive(true);

        GAManager ga = FindObjectOfType<GAManager>();
        ga.GaPlayStageLog(isClear);

        if (isClear)
        {
            Clear();
        }
        else
        {
            GameOver();
        }
    }

    /// <summary>
    /// Only shows the panel. Bonus counting and saving happen in LeftTurnCountBonus, which is
    /// started through PlayLeftTurnBonus.
    /// </summary>
    private void Clear()
    {
        DispClearPanel();
    }

    //leftturnbonus
    protected override void Update()
    {
        if (isBonusCounting && Input.GetMouseButton(0))
        {
            skipBonusCounting = true;
        }
        base.Update();
    }
    /// <summary>
    /// The Animator parameter hides the clearPanel field inside this method and the coroutine.
    /// </summary>
    public void PlayLeftTurnBonus(Animator clearPanel)
    {
        StartCoroutine(LeftTurnCountBonus(clearPanel));
    }

    /// <summary>
    /// Each unused turn is worth exactly 6 points, added in chunks of calc, one chunk per frame,
    /// plus the remainder. At 60 fps, deltaTime is about 0.017, so calc is 1: six frames of 1 point
    /// and a remainder of 0. At deltaTime 0.2, calc is 4: one chunk of 4 plus a remainder of 2. The
    /// chunks always add up to 6 because calc is at least 1.
    /// </summary>
    private IEnumerator LeftTurnCountBonus(Animator clearPanel)
    {
        int point = 0;
        WaitForSeconds wfs = new WaitForSeconds(0.03f);
        var pointSe = GetComponent<AudioSource>();
        pointSe.Play();
        for (int i = 0; i < stage.conditions.turnLimit - turnCount; i++)
        {
            isBonusCounting = true;
            // Counts the visible turn limit down as bonus turns are used. With 5 turns left it
            // shows 4 first and 0 last.
            turnLimitTxt.text = (stage.conditions.turnLimit - turnCount - i - 1).ToString();
            point = 6;
            int calc = Mathf.FloorToInt(point * Time.deltaTime * 3) + 1;
            int amari = point % calc;
            int total = 0;
            for (int j = 0; j < point / calc; j++)
            {
                if (!skipBonusCounting) yield return null;
                total += calc;
                GetPoint(calc);
            }
            // Runs even when the remainder is 0, which still refreshes the score text and stars.
            GetPoint(amari);
        }
        pointSe.Stop();
        yield return new WaitForSeconds(0.5f);
        // starCount already includes the bonus points, so the clear effect and the saved stars use
        // the final value.
        clearPanel.GetComponent<StageClearEffect>().starCount = starCount;
        // Dims the finish overlay to alpha 0.2, after DispClearPanel left it fully transparent.
        finishPanel.GetComponent<Image>().color = new Color(0f, 0f, 0f, 51f / 255f);
        clearPanel.SetTrigger("Clear");
        seC.PlayFinishSe();

        clearPanelContent.SetActive(true);

        // Progress is saved only on this path, after the bonus, so the saved stars include it.
        SaveStageClearNo();
        AfterFinish();
    }

    private void DispClearPanel()
    {
        // Clears the overlay tint so the clear ball stays visible until the bonus finishes.
        finishPanel.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
        clearPanel.SetActive(true);

        clearBall.SetActive(true);
    }

    /// <summary>
    /// Shows the failure panel, then zeroes the base coin field.
    /// </summary>
    public override void GameOver()
    {
        DispGameOverPanel();
        coin = 0;
    }

    protected override void DispGameOverPanel()
    {
        gameoverPanel.SetActive(true);
        seC.PlayFailSe();

        gameoverPanel.GetComponent<Animator>().SetTrigger("Failed");

        // The panel content appears 2.5 seconds after the "Failed" trigger.
        StartCoroutine(GameoverPanelContentActive());

    }

    private IEnumerator GameoverPanelContentActive()
    {
        yield return new WaitForSeconds(2.5f);
        gameoverPanelContent.SetActive(true);
    }

    /// <summary>
    /// Coins for a star total: 1 gives 5, 2 gives 10, 3 gives 20, and anything else gives 0.
    /// </summary>
    private int GetStarCoin(int starCnt)
    {
        switch (starCnt)
        {
            case 1:
                return 5;
            case 2:
                return 10;
            case 3:
                return 20;
        }

        return 0;
    }

    /// <summary>
    /// Keeps one record per map with the highest cleared stage index and each stage's best stars.
    /// FirstClear is paid only when a new record is created or when this stage raises clearNo. For
    /// example, with clearNo 4, clearing stage 5 raises it and pays, while replaying stage 5 or
    /// stage 3 pays nothing.
    /// </summary>
    private void SaveStageClearNo()
    {
        var clearList = LoadStageClearList();
        if (clearList == null)
        {
            clearList = new MapStageClearList();
        }

        bool isAlreadyThreeStars = false;
        MapStageClear clear = clearList.mapStageClear.Find(c => c.mapStageId == MapStageController.mapId);
        if (clearList.mapStageClear.Count == 0 || clear == null)
        {
            var mapStageClear = new MapStageClear(MapStageController.mapId,
                MapStageController.selectedStageNo, MapStageController.selectedStageNo);

            mapStageClear.SetStar(MapStageController.selectedStageNo, starCount);
            clearList.mapStageClear.Add(mapStageClear);

            FirstClear();
        }
        else
        {
            if (clear.clearNo < MapStageController.selectedStageNo)
            {
                clear.clearNo = MapStageController.selectedStageNo;

                FirstClear();
            }

            var star = clear.GetStar(MapStageController.selectedStageNo);
            // Stars are overwritten only when there is no entry yet or the new count is higher, so
            // a worse replay keeps the saved best.
            if (star == null || star.starCount < starCount)
            {
                clear.SetStar(MapStageController.selectedStageNo, starCount);

            }
            else if (star.starCount == 3)
            {
                isAlreadyThreeStars = true;
            }
        }


        // The whole list is written back under the same key that LoadStageClearList and
        // GetPreStarCount read.
        string json = JsonUtility.ToJson(clearList);
        PlayerPrefs.SetString("MapStageClear", json);

    }

    /// <summary>
    /// Pays clearReward and sets the flag for the character animation. When the stage has a reward
    /// item, i.e. rewardItemId is not -1, the item is added to the inventory, stored as the
    /// "NumberDesign" choice, applied to the number sprites and passed on through
    /// gettingRewardItem.
    /// </summary>
    private void FirstClear()
    {
        GetCoin(clearReward);
        MapStageController.playCharacterAnime = true;

        if (stage.rewardItemId != -1)
        {
            var im = FindObjectOfType<ItemMaster>();
            var item = im.GetItem(stage.rewardItemId);

            im.inventory.IncreaseItem(item, 1);
            PlayerPrefs.SetInt("NumberDesign", stage.rewardItemId);
            FindObjectOfType<NumberDesignMaster>().SetNumberSprites(stage.rewardItemId);

            MapStageController.gettingRewardItem = item;
        }
    }

    /// <summary>
    /// Returns null when the key is missing or holds an empty string. Callers treat null as no
    /// progress.
    /// </summary>
    private MapStageClearList LoadStageClearList()
    {
        MapStageClearList clearList = null;

        string json = PlayerPrefs.GetString("MapStageClear", string.Empty);
        if (json != string.Empty)
        {
            clearList = JsonUtility.FromJson<MapStageClearList>(json);
        }

        return clearList;
    }

    /// <summary>
    /// Picks a random colour number for new pieces and writes the pool size into maxColorNumber on
    /// every call. Stage index below 17 gives 3 colours, 17–49 gives 4, 50–99 gives 5, and the rest
    /// give 6. A stage that uses mission slot D gets at least 4 colours. For example, stage 10 with
    /// normavalueD 5 draws from RandomiseColor[0] to RandomiseColor[3].
    /// </summary>
    public override int GetSetNum()
    {
        if (MapStageController.selectedStageNo < 17)
        {
            maxColorNumber = 3;
        }
        else if (MapStageController.selectedStageNo < 50)
        {
            maxColorNumber = 4;
        }
        else if (MapStageController.selectedStageNo < 100)
        {
            maxColorNumber = 5;
        }
        else
        {
            maxColorNumber = 6;
        }

        if (stage.conditions.normavalueD != 0)
        {
            if (maxColorNumber < 4)
            {
                maxColorNumber = 4;
            }
        }
        else if (stage.conditions.normavalueC != 0)
        {
            if (maxColorNumber < 3)
            {
                maxColorNumber = 3;
            }
        }

        int rndRealPos = UnityEngine.Random.Range(0, maxColorNumber);
        return RandomiseColor[rndRealPos];
    }

    /// <summary>
    /// Makes one Norma per slot. The UI holds two copies of each slot, at i and i+4, and both are
    /// shown or hidden together. A slot is hidden when its target is 0.
    /// </summary>
    protected override void SetFirstNormas()
    {
        for (int i = 0; i < 4; i++)
        {
            normas[i] = new Norma(missionTargetColor[i],
                missionTargetvalue[i]);
            if (missionTargetvalue[i] == 0)
            {
                normaImages[i].enabled = false;
                normaTexts[i].enabled = false;
                normaImages[i + 4].enabled = false;
                normaTexts[i + 4].enabled = false;
            }
            else
            {
                normaImages[i].enabled = true;
                normaTexts[i].enabled = true;
                normaImages[i + 4].enabled = true;
                normaTexts[i + 4].enabled = true;
            }
        }
    }

    /// <summary>
    /// Shows the remaining count for each slot, floored at 0 on screen. For example, a target of 10
    /// with 12 deleted shows "0" instead of "-2".
    /// </summary>
    private void SetNormaText()
    {
        for (int i = 0; i < 4; i++)
        {
            normaTexts[i].text = (missionTargetvalue[i] - deleteCounts[i]).ToString();
            normaTexts[i + 4].text = (missionTargetvalue[i] - deleteCounts[i]).ToString();
            if (missionTargetvalue[i] - deleteCounts[i] < 0)
            {
                normaTexts[i].text = "0";
                normaTexts[i + 4].text = "0";
            }
        }
    }
    /// <summary>
    /// Returns the existing neighbours in the order up, down, left and right, found by scanning the
    /// whole squares array. Missing edge squares fail Unity's object truth test and are left out.
    /// </summary>
    private List<SquareController> GetNextSquare(SquareController sc)
    {
        var retList = new List<SquareController>();
        var upperSC = Array.Find(squares.Cast<SquareController>().ToArray(), c => c.X == sc.X && c.Y == sc.Y + 1);
        if (upperSC)
        {
            retList.Add(upperSC);
        }

        var lowerSC = Array.Find(squares.Cast<SquareController>().ToArray(), c => c.X == sc.X && c.Y == sc.Y - 1);
        if (lowerSC)
        {
            retList.Add(lowerSC);
        }

        var leftSC = Array.Find(squares.Cast<SquareController>().ToArray(), c => c.X == sc.X - 1 && c.Y == sc.Y);
        if (leftSC)
        {
            retList.Add(leftSC);
        }

        var rightSC = Array.Find(squares.Cast<SquareController>().ToArray(), c => c.X == sc.X + 1 && c.Y == sc.Y);
        if (rightSC)
        {
            retList.Add(rightSC);
        }

        return retList;
    }

    /// <summary>
    /// Returns null when no square has these coordinates.
    /// </summary>
    private SquareController GetNextSquare(int nextX, int nextY)
    {
        return Array.Find(squares.Cast<SquareController>().ToArray(), c => c.X == nextX && c.Y == nextY);
    }

    /// <summary>
    /// Counts matching neighbours of the same plain number, spreading out recursively. direction
    /// stops the next step from going back where it came from. Right passes 2, which blocks left.
    /// Left passes 1, which blocks right. Up passes 4 and down passes 3. Depth is capped at
    /// colCount.
    /// </summary>
    private int CheckMatchSum(SquareController sc, int direction, int loopcount)
    {
        int matchSum = 0;

        int tmpX = sc.X;

        // With colCount 5, a walk five steps deep adds nothing more. Only the step straight back
        // is blocked, so a closed loop of equal numbers is walked around until this cap, and each
        // visit adds one.
        if (loopcount == colCount)
        {
            return matchSum;
        }

        // The bounds checks keep the lookup inside the grid. A neighbour counts only if it holds a
        // plain NUMBER equal to this square's number.
        if (direction != 1 && tmpX + 1 < colCount)
        {
            SquareController nextSc = GetNextSquare(tmpX + 1, sc.Y);
            if (nextSc.GetNumberController() && nextSc.GetNumberController().Type == NumberController.NUMBER_TYPE.NUMBER
                && sc.GetNumberController().GetNumber() == nextSc.GetNumberController().GetNumber())
            {
                matchSum++;
                // Trace for three equal numbers in a row at x 0, 1 and 2, starting at x 0: right
                // matches for 1, then x 1 adds 1 for x 2, and x 2 adds 0. That gives 2, which
                // CheckXY turns into 3.
                matchSum += CheckMatchSum(nextSc, 2, loopcount + 1);
            }
        }

        if (direction != 2 && tmpX - 1 >= 0)
        {
            SquareController nextSc = GetNextSquare(tmpX - 1, sc.Y);
            if (nextSc.GetNumberController() && nextSc.GetNumberController().Type == NumberController.NUMBER_TYPE.NUMBER
                && sc.GetNumberController().GetNumber() == nextSc.GetNumberController().GetNumber())
            {
                matchSum++;
                matchSum += CheckMatchSum(nextSc, 1, loopcount + 1);
            }
        }

        int tmpY = sc.Y;
        if (direction != 3 && tmpY + 1 < colCount)
        {
            SquareController nextSc = GetNextSquare(sc.X, tmpY + 1);
            if (nextSc.GetNumberController() && nextSc.GetNumberController().Type == NumberController.NUMBER_TYPE.NUMBER
                && sc.GetNumberController().GetNumber() == nextSc.GetNumberController().GetNumber())
            {
                matchSum++;
                matchSum += CheckMatchSum(nextSc, 4, loopcount + 1);
            }
        }

        if (direction != 4 && tmpY - 1 >= 0)
        {
            SquareController nextSc = GetNextSquare(sc.X, tmpY - 1);
            if (nextSc.GetNumberController() && nextSc.GetNumberController().Type == NumberController.NUMBER_TYPE.NUMBER
                && sc.GetNumberController().GetNumber() == nextSc.GetNumberController().GetNumber())
            {
                matchSum++;
                matchSum += CheckMatchSum(nextSc, 3, loopcount + 1);
            }
        }

        return matchSum; //カウント
    }

    /// <summary>
    /// Returns only the starting square, never its partners. Those are collected when AllCheck
    /// reaches them and their own count is high enough. For example, with matchCount 3, a sum of 2
    /// plus the square itself qualifies.
    /// </summary>
    private List<SquareController> CheckXY(SquareController sc)
    {
        var ret = new List<SquareController>();

        ret.Add(sc);
        if (CheckMatchSum(sc, 0, 0) + 1 >= matchCount)
        {
            // ret.Count is always 1 here, so each deleted square adds one to each slot whose
            // colour it matches.
            CheckDeletecount(sc, ret.Count);
            return ret;
        }

        return null;
    }

    /// <summary>
    /// All four slots are checked, so two slots sharing a colour both count the same piece.
    /// </summary>
    private void CheckDeletecount(SquareController sc, int matchLine)
    {
        for (int num = 0; num < 4; num++)
        {
            if (sc.GetNumberController().GetNumber() == missionTargetColor[num])
            {
                deleteCounts[num] += matchLine;
            }
        }
    }

    /// <summary>
    /// Scans the 5 by 5 grid, where col is X and row is Y, and skips squares already queued. It
    /// queues each plain number whose chain qualifies, then damages neighbouring obstacles, deletes
    /// the numbers and scores by how many were deleted. When nothing is deleted and the status is
    /// still CALCLATING, the calculation ends.
    /// </summary>
    public override void AllCheck()
    {
        turnStatus = TURN_STATUS.CALCLATING;

        var deleteList = new List<SquareController>();
        int deleteRegularNumRange = 0; //deleteRegularType
        foreach (SquareController s in squares)
        {
            if (s.GetNumberController())
            {
                s.GetNumberController().CheckedXInAllCheck = false;
                s.GetNumberController().CheckedYInAllCheck = false;
            }
        }

        for (int col = 0; col < colCount; col++)
        {
            for (int row = 0; row < colCount; row++)
            {
                if (squares[col, row].GetNumberController()
                    && squares[col, row].GetNumberController().Type == NumberController.NUMBER_TYPE.NUMBER
                    && !deleteList.Exists(c => c == squares[col, row]))
                {
                    var tmpList = CheckXY(squares[col, row]);
                    if (tmpList != null)
                    {
                        // RenderLine runs per qualifying square, and its override counts and
                        // clears target flags before deletion.
                        RenderLine(tmpList, true);
                        deleteList.AddRange(tmpList);
                    }
                }
            }
        }

        // Distinct drops any square queued twice, so each is damaged and deleted once.
        var squareList = deleteList.Distinct().ToList();

        if (squareList.Count > 0)
        {
            deleteRegularNumRange += squareList.Count;
            DamageNextObstract(squareList);
            BreakNumber(squareList);
        }

        if (deleteRegularNumRange > 0)
        {
            GetPointAllCheck(deleteRegularNumRange);
        }
        else
        {
            if (turnStatus == TURN_STATUS.CALCLATING)
            {
                EndCalclate();
            }
        }
    }

    /// <summary>
    /// Every deleted square damages each non-number neighbour with 99. An obstacle next to several
    /// deleted squares is hit once for each of them.
    /// </summary>
    private void DamageNextObstract(List<SquareController> scs)
    {
        foreach (SquareController sc in scs)
        {
            var nextSquareList = GetNextSquare(sc);
            foreach (var nextSquare in nextSquareList)
            {
                if (nextSquare.GetNumberController() && nextSquare.GetNumberController().Type != NumberController.NUMBER_TYPE.NUMBER) //障害物確認
                {
                    // Any number whose type is not NUMBER is cast to ObstacleController, so every
                    // non-number piece must carry that component.
                    ObstacleController obs = (ObstacleController)nextSquare.GetNumberController();
                    obs.Damage(99);
                }
            }
        }
    }

    /// <summary>
    /// Destroys the piece on each queued square that still has one.
    /// </summary>
    private void BreakNumber(List<SquareController> scs)
    {
        foreach (var sc in scs)
        {
            if (sc.GetNumberController())
            {
                DestroyNumber(sc.GetNumberController(), false);
            }
        }
    }

    /// <summary>
    /// A plain number plays its "Explode" trigger, and anything else calls BreakObstacle. Either
    /// way the object is destroyed after 0.5 seconds.
    /// </summary>
    private void DropNumberExec(GameObject numObj)
    {
        if (numObj.GetComponent<NumberController>().Type == NumberController.NUMBER_TYPE.NUMBER)
        {
            //消滅する時のエフェクトとかアニメーション
            numObj.GetComponent<Animator>().SetTrigger("Explode");
        }
        else
        {
            numObj.GetComponent<ObstacleController>().BreakObstacle();
        }

        Destroy(numObj, 0.5f);
    }

    /// <summary>
    /// Waits breakNumberTime before the break effect and the erase sound.
    /// </summary>
    private IEnumerator DropNumber(GameObject numObj)
    {
        yield return new WaitForSeconds(breakNumberTime);

        DropNumberExec(numObj);

        seC.PlayEraseSe();
    }
    /// <summary>
    /// Empty override, so stage mode records no high score through the base.
    /// </summary>
    protected override void RecordHighScore()
    {
    }

    /// <summary>
    /// Adds the mission counts, star count and selected map and stage to the base save data.
    /// </summary>
    protected override void SaveHeader(Save s)
    {
        base.SaveHeader(s);

        for (var i = 0; i < 4; i++)
        {
            s.deleteCounts[i] = deleteCounts[i];
        }

        s.starcount = starCount;
        s.selectedStageNo = MapStageController.selectedStageNo;
        s.selectedMapId = MapStageController.mapId;
    }

    /// <summary>
    /// Restores a saved game. preStarCount is raised to the saved starCount before SetStarCount, so
    /// stars earned before the save aren't paid again. The saved deleteCounts are copied after the
    /// icon animation has started and are then shown by SetNormaText.
    /// </summary>
    protected override void SetAll(Save s)
    {
        base.SetAll(s);
        DispCondition();
        InitializeDeleteIcons();
        // The coroutine reads deleteCount as soon as it starts, because a coroutine body runs up
        // to its first yield immediately.
        DispDeleteCountAllCount();
        starCount = s.starcount;
        preStarCount = Mathf.Max(preStarCount, starCount);
        SetStarCount();
        DispStar();

        for (var i = 0; i < 4; i++)
        {
            deleteCounts[i] = s.deleteCounts[i];
        }

        SetNormaText();

        DispTurnLimit();
    }

    /// <summary>
    /// Replaces a plain square with a gimmick square at the same position, scale, name, coordinates
    /// and collider size. It stores the new square in squares and destroys the old one.
    /// CreateMoveSquare, CreateExchangeSquare and CreateFallSquare follow the same steps.
    /// </summary>
    private void CreateRandomChangeSquare(SquareController sc)
    {
        GameObject o = Instantiate(randomChangeSquare);
        o.transform.SetParent(board.transform, false);
        o.transform.localScale = sc.transform.localScale;
        o.transform.localPosition = sc.transform.localPosition;
        o.name = sc.name;
        o.GetComponent<SquareController>().X = sc.X;
        o.GetComponent<SquareController>().Y = sc.Y;
        o.GetComponent<BoxCollider2D>().size = sc.GetComponent<BoxCollider2D>().size;
        squares[sc.X, sc.Y] = o.GetComponent<RandomChangeSquareController>();
        Destroy(sc.gameObject);
    }

    private void CreateMoveSquare(int direct, SquareController sc)
    {
        GameObject o = Instantiate(moveSquare);
        o.transform.SetParent(board.transform, false);
        o.transform.localScale = sc.transform.localScale;
        o.transform.localPosition = sc.transform.localPosition;
        o.name = sc.name;
        o.GetComponent<SquareController>().X = sc.X;
        o.GetComponent<SquareController>().Y = sc.Y;
        o.GetComponent<BoxCollider2D>().size = sc.GetComponent<BoxCollider2D>().size;
        // The move direction comes from the stage's DefaultSquare value.
        o.GetComponent<MoveSquareController>().SetDirect(direct);
        squares[sc.X, sc.Y] = o.GetComponent<MoveSquareController>();
        Destroy(sc.gameObject);
    }

    private void CreateExchangeSquare(SquareController sc)
    {
        GameObject o = Instantiate(exchangeSquare);
        o.transform.SetParent(board.transform, false);
        o.transform.localScale = sc.transform.localScale;
        o.transform.localPosition = sc.transform.localPosition;
        o.name = sc.name;
        o.GetComponent<SquareController>().X = sc.X;
        o.GetComponent<SquareController>().Y = sc.Y;
        o.GetComponent<BoxCollider2D>().size = sc.GetComponent<BoxCollider2D>().size;
        squares[sc.X, sc.Y] = o.GetComponent<ExchangeWithNeighborSquareController>();
        Destroy(sc.gameObject);
    }

    private void CreateFallSquare(SquareController sc)
    {
        GameObject o = Instantiate(fallSquare);
        o.transform.SetParent(board.transform, false);
        o.transform.localScale = sc.transform.localScale;
        o.transform.localPosition = sc.transform.localPosition;
        o.name = sc.name;
        o.GetComponent<SquareController>().X = sc.X;
        o.GetComponent<SquareController>().Y = sc.Y;
        o.GetComponent<BoxCollider2D>().size = sc.GetComponent<BoxCollider2D>().size;
        squares[sc.X, sc.Y] = o.GetComponent<FallSquareController>();
        Destroy(sc.gameObject);
    }

    /// <summary>
    /// The default-square version of dynamite always uses the DYNAMITE type, never sets a target
    /// flag and returns nothing.
    /// </summary>
    private void CreateDynamite(int num, SquareController sc)
    {
        GameObject obj = Instantiate(dynamite);
        obj.transform.SetParent(sc.transform, false);
        obj.transform.localScale = Vector2.one;
        obj.GetComponent<BoxCollider2D>().enabled = false;
        NumberController numC = obj.GetComponent<NumberController>();
        numC.Type = NumberController.NUMBER_TYPE.DYNAMITE;
        numC.SetNumber(num);
        numC.X = sc.X;
        numC.Y = sc.Y;

        numbersInBoard.Add(numC);

        sc.SetNumber(numC, false, true);
    }

    /// <summary>
    /// When move is false, the number is added without any exchange check.
    /// </summary>
    public
    override void AddNumber(NumberController nc, bool move = true)
    {
        base.AddNumber(nc);
        if (!move)
        {
            return;
        }

        CheckExchange(nc);
    }

    /// <summary>
    /// 交換があったらtrue
    /// </summary>
    private bool CheckExchange(NumberController nc)
    {
        // First asks each neighbouring exchange square, in the order right, left, up, down, to
        // swap with nc, and stops at the first success. Only squares whose type is exactly
        // ExchangeWithNeighborSquareController count. The local squares list hides the board
        // field.
        bool isDid = false;
        var squares = new List<SquareController> {
             GetSquare(nc.X + 1, nc.Y)
            , GetSquare(nc.X - 1, nc.Y)
            , GetSquare(nc.X, nc.Y + 1)
            , GetSquare(nc.X, nc.Y - 1)};

        foreach (SquareController sc in squares)
        {
            if (sc && sc.GetType() == typeof(ExchangeWithNeighborSquareController))
            {
                ExchangeWithNeighborSquareController exSC = (ExchangeWithNeighborSquareController)sc;
                if (exSC.ExchangeNumber(nc))
                {
                    isDid = true;
                    break;
                }
            }
        }

        // 移動先がExchangeの場合お隣さんと交換を行う
        if (!isDid && nc.GetSquare().GetType() == typeof(ExchangeWithNeighborSquareController))
        {
            squares = new List<SquareController> {
             GetSquare(nc.X + 1, nc.Y)
            , GetSquare(nc.X - 1, nc.Y)
            , GetSquare(nc.X, nc.Y + 1)
            , GetSquare(nc.X, nc.Y - 1)};

            foreach (SquareController sc in squares)
            {
                if (sc)
                {
                    if (sc.GetNumberController())
                    {
                        ExchangeWithNeighborSquareController exSC = (ExchangeWithNeighborSquareController)nc.GetSquare();
                        if (exSC.ExchangeNumber(sc.GetNumberController()))
                        {
                            isDid = true;
                            break;
                        }
                    }
                }
            }
        }

        return isDid;
    }

    /// <summary>
    /// After the base scores the deletion, the delete icons are animated again from deleteCount.
    /// </summary>
    protected override void GetPointAllCheck(int point)
    {
        base.GetPointAllCheck(point);

        StartCoroutine(DeleteCountUp());
    }

    /// <summary>
    /// While any move or fall square can still send its piece along a path, the turn stays in
    /// MOVEING_NUMBER. The norma text and the base end of the calculation run only once nothing can
    /// move.
    /// </summary>
    protected override void EndCalclate()
    {
        if (CheckMovableNumber())
        {
            turnStatus = TURN_STATUS.MOVEING_NUMBER;
            return;
        }

        SetNormaText();

        base.EndCalclate();
    }

    /// <summary>
    /// Checks every square without stopping at the first hit, so every piece that can move is
    /// marked MOVING in one pass. Only the exact types MoveSquareController and
    /// FallSquareController are checked.
    /// </summary>
    private bool CheckMovableNumber()
    {
        bool retFound = false;
        foreach (SquareController sc in squares)
        {
            if (sc.GetType() == typeof(MoveSquareController))
            {
                MoveSquareController msc = (MoveSquareController)sc;
                if (msc.GetNumberController()
                    && msc.GetDistination()
                    && msc.GetNumberController().CheckPath(msc.GetDistination()))
                {
                    msc.GetNumberController().status = NumberController.NUMBER_STATUS.MOVING;
                    retFound = true;
                }
            }
            else if (sc.GetType() == typeof(FallSquareController))
            {
                FallSquareController fsc = (FallSquareController)sc;
                if (fsc.GetNumberController()
                    && fsc.GetDistination()
                    && fsc.GetNumberController().CheckPath(fsc.GetDistination()))
                {
                    fsc.GetNumberController().status = NumberController.NUMBER_STATUS.MOVING;
                    retFound = true;
                }
            }
        }

        return retFound;
    }

    /// <summary>
    /// Clears each target flag as it counts it, so a piece adds to targetCount only once. That also
    /// removes it from the STONE_BREAK check in Judge.
    /// </summary>
    protected override void RenderLine(List<SquareController> squareLine, bool isX)
    {
        foreach (SquareController sc in squareLine)
        {
            if (sc.GetNumberController().GetTarget())
            {
                targetCount++;
                sc.GetNumberController().SetTarget(false);
                targetCountText.text = targetCount.ToString();
            }
        }

        base.RenderLine(squareLine, isX);
    }

    private void ClearStartSc()
    {
        foreach (NumberController nc in numbersInBoard)
        {
            if (nc.HasMovePath())
            {
                nc.ClearMovePath();
            }
        }
    }

    /// <summary>
    /// Move paths are cleared before the base turn end. The turn-limit display is refreshed after
    /// it, so it reflects whatever the base changed.
    /// </summary>
    public override void TurnEnd()
    {
        ClearStartSc();
        base.TurnEnd();

        DispTurnLimit();
    }

    /// <summary>
    /// The warning effect is on when 5 or fewer turns remain: for example, a limit of 20 at turn 15
    /// turns it on. SetActive is called only when the state actually changes.
    /// </summary>
    private void DispTurnLimit()
    {
        turnLimitTxt.text = (stage.conditions.turnLimit - turnCount).ToString();
        if (stage.conditions.turnLimit - turnCount <= 5)
        {
            if (!turnLimitEffect.activeSelf)
            {
                turnLimitEffect.SetActive(true);
            }
        }
        else
        {
            if (turnLimitEffect.activeSelf)
            {
                turnLimitEffect.SetActive(false);
            }
        }
    }

    private void DispDeleteCountAllCount()
    {
        StartCoroutine(DeleteCountUp());
    }

    /// <summary>
    /// Marks one icon per frame, starting from the last icon and working back, and stops early when
    /// deleteCount exceeds the number of icons. For example, with 7 icons and deleteCount 3, icons
    /// 6, 5 and 4 change.
    /// </summary>
    private IEnumerator DeleteCountUp()
    {
        var count = deleteCount;
        for (var i = 0; i < count; i++)
        {
            if (i > deleteCountIcons.Count - 1)
            {
                yield break;
            }

            yield return null;  //1フレーム待つ
            var img = deleteCountIcons[deleteCountIcons.Count - 1 - i].GetComponent<Image>();
            if (img.sprite != deleteCountSprite)
            {
                img.sprite = deleteCountSprite;

            }
        }
    }
}
