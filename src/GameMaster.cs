/*
 * Runs a grid puzzle in which groups of two or three numbers wait in reserve squares, numbers go
 * onto a square board, and runs of four or more equal numbers are cleared for points. Update
 * drives a turn state machine. After pieces stop moving, AllCheck finds and breaks matches through
 * delayed coroutines until none remain. The turn then ends: the reserve is refilled, Judge decides
 * whether a group still fits, and the state is saved. Mode 1 adds a per-turn countdown that costs
 * a heart when it runs out. Saves are kept as a two-entry JSON history in PlayerPrefs, which lets
 * Start resume a game and TurnsBack restore an earlier turn.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using UnityEngine.SceneManagement;

/// <summary>
/// Holds all per-game state as instance fields. colCount and mode are static, so they are shared by
/// instances and outlive the scene, and SetAll overwrites both from a save.
/// </summary>
public class GameMaster : MonoBehaviour
{
    public static int colCount = 5; //列の数。
    public static int mode = 0;     //0...エンドレス 1...スピード
    /// <summary>
    /// In mode 1 the first turn starts at limitTime + firstAddTime = 5.8 seconds; every later reset
    /// uses limitTime alone.
    /// </summary>
    protected float limitTime = 5;        //制限時間
    protected float firstAddTime = 0.8f;  //ゲーム開始時のボーナス
    public float numberDistance { get; set; }//数字同士の距離
    public GameObject square;
    public GameObject board;
    public GameObject number;
    public GameObject numberGroup;
    public GameObject obstacle;
    /// <summary>
    /// Fixed palette indices 0 to 5; each GameMaster instance shuffles them into RandomiseColor.
    /// </summary>
    private static int[] ColorsNum = { 0, 1, 2, 3, 4, 5 };//シャッフルするリストはintで設定が必要
    protected float timer;   //計測用タイマー
    protected float autoMoveTimer;   //計測用タイマー
    protected NumberController autoMovingNum;
    protected SquareController autoMoveToSc;
    public Image timerBar;
    public bool isPlaying = true; //プレイ中はtrue
    /// <summary>
    /// Every piece on the board, numbers and obstacles alike, kept in step with the squares:
    /// DestroyNumber removes an entry as it clears the square, and InitializeBoard empties the list
    /// after clearing each square.
    /// </summary>
    protected List<NumberController> numbersInBoard = new List<NumberController>();
    /// <summary>
    /// Indexed [column, row], with X = column and Y = row; row 0 is lowest on screen because
    /// CreateBoard adds the step to y as the row grows.
    /// </summary>
    protected SquareController[,] squares;
    public bool isFinished = false; //ゲームが終わると使われる
    private CoinMaster cm;
    private int totalcoinCount;
    public Text TotalCoinText;

    /// <summary>
    /// Four goals; DispNorma shows them, and SaveHeader and SetAll persist them.
    /// </summary>
    protected Norma[] normas = new Norma[4];
    //配列の1つ目をノルマとして採用する

    protected int score = 0;
    protected int coin = 0;
    protected int comboCount = 0;//〇回目のコンボ
    protected int comboBonus = 10; //コンボスコア 10*comboCount
    private Sprite[] numberSprites;
    public Image[] normaImages;
    public Text[] normaTexts;
    public Text gettingcoinText;
    public Text scoreText;//表示
    public Text highScoreText; //ハイスコア表示
    protected bool isHighScore = false;  //ハイスコアなら1 表示にも使う
    protected int deleteCount = 0; //なくなったマス用の変数
    /// <summary>
    /// Ordering by fresh Guids gives a random permutation of 0 to 5 for each instance; it is saved
    /// and restored, so a resumed game keeps the same order.
    /// </summary>
    protected int[] RandomiseColor = ColorsNum.OrderBy((i) => Guid.NewGuid()).ToArray();   //表示される色をランダムで並び替えるために使用
    /// <summary>
    /// SetLevel raises this to 3 + level / 5, capped at 7.
    /// </summary>
    protected int levelUpCount = 3;//〇回消したらレベルアップ
    protected int levelUpCountDown = 0;//消した回数をここに記録
    protected int level = 1;//現在のレベル
    public ReserveSquareController[] reserveSquare;
    public GameObject finishPanel;
    public Animator finishAnim;
    public Text resultScoreText;
    public Text resultBestText;
    protected float playTime;
    protected float totalTime;
    /// <summary>
    /// Delay used throughout a chain: points are added, the next AllCheck runs and a piece's visual
    /// removal starts this long after its match is found.
    /// </summary>
    protected float breakNumberTime = 0.3f; //数字が消去される時間

    protected int crossCount = 0;//クロスエフェクトでかかった回数
    protected int crossBonus = 7;//クロスエフェクトによるボーナス
    /// <summary>
    /// CheckXY compares the connected count plus one against this, so four equal adjacent numbers
    /// are the smallest clear.
    /// </summary>
    protected int matchCount = 4;//ボーナス獲得に必要なマッチ数

    /// <summary>
    /// Update handles each value. MOVEING_NUMBER waits until every piece is idle, then becomes
    /// START. START runs AllCheck, which sets CALCLATING; Update then does nothing while coroutines
    /// drive the chain. EndCalclate sets ANIMATION, which becomes END on the next frame. END runs
    /// TurnEnd, which returns to NONE, the only state in which the mode 1 timer runs.
    /// </summary>
    public enum TURN_STATUS
    {
        NONE,
        START,
        END,
        ANIMATION,
        CALCLATING,
        MOVEING_NUMBER
    }
    public TURN_STATUS turnStatus;
    private bool combo = false;
    private bool animating = false;
    /// <summary>
    /// Set when a chain step scores; EndCalclate uses it once to count the turn toward a level-up
    /// and to run one more AllCheck.
    /// </summary>
    private bool isGetPoint = false;

    public Animator normaAnim;


    /// <summary>
    /// Order matters here. CreateBoard must build the squares before CreateAll places saved pieces.
    /// CreateNumberGroupsOnReserve runs before SetFirstNormas because GetSetNum sets
    /// maxColorNumber, which SetFirstNormas uses as its range bound. A stored "Save" key resumes an
    /// unfinished game; otherwise a fresh game starts, the play count grows and three hearts are
    /// given.
    /// </summary>
    protected virtual void Start()
    {
        board.SetActive(false);
        seC = FindObjectOfType<SeController>();
        finishPanel.SetActive(false);
        CreateBoard(); //作成
        // Kept false so playTime and the mode 1 timer do not advance until StartGame sets it half
        // a second later.
        isPlaying = false;
        cm = FindObjectOfType<CoinMaster>();
        totalcoinCount = cm.GetCoinCount();
        TotalCoinText.text = totalcoinCount.ToString();
        // Adding zero just fills the coin texts with the current values.
        GetCoin(0);
        if (PlayerPrefs.HasKey("Save"))
        {
            CreateAll();
        }
        else
        {
            var highScore = PlayerPrefs.GetInt("HighScore" + mode + "_" + colCount, 0);
            CreateNumberGroupsOnReserve();
            PlayerPrefs.SetInt("PlayCount", PlayerPrefs.GetInt("PlayCount", 0) + 1);
            highScoreText.text = highScore.ToString();
            if (resultBestText)
                resultBestText.text = highScore.ToString("#,##0");
            SetFirstNormas();    //ノルマを設定
            DispNorma();    //ノルマを表示
            speedHitPoint = 3;
        }
        scoreText.text = score.ToString();
        if (mode == 1)
        {
            timer = limitTime + firstAddTime;
            lifeSpeedControler.gameObject.SetActive(true);
            lifeSpeedControler.SetHeart(speedHitPoint);
        }
        else
        {
            // Other modes have no countdown, so the bar's parent object is hidden.
            timerBar.transform.parent.gameObject.SetActive(false);
        }
        // The stored total is read here; AfterFinish adds this game's playTime through
        // SaveTotalPlayTime.
        totalTime = PlayerPrefs.GetFloat("PlayTime", 0);
        // Both coroutines wait 0.5 seconds, so the board appears and play begins together.
        StartCoroutine(DispBoard());
        StartCoroutine(StartGame());
    }

    IEnumerator DispBoard()
    {
        yield return new WaitForSeconds(.5f);
        board.SetActive(true);
    }

    protected virtual IEnumerator StartGame()
    {
        yield return new WaitForSeconds(.5f);

        isPlaying = true;
    }

    /// <summary>
    /// playTime grows only while isPlaying. Turn work is split across frames, so each state change
    /// is picked up by the next Update; while turnStatus is CALCLATING no branch matches and
    /// coroutines move the chain on.
    /// </summary>
    protected virtual void Update()
    {
        if (isPlaying)
            playTime += Time.deltaTime;

        if (turnStatus == TURN_STATUS.NONE)
        {
            if (mode == 1 && isPlaying)
            {
                timer -= Time.deltaTime;
                // With limitTime 5 the bar is full at 5 s and half full at 2.5 s. Image clamps
                // fillAmount to 1, so the first turn's extra 0.8 s shows as a full bar.
                timerBar.fillAmount = timer / limitTime;
                if (timer < 0)
                {
                    // A timeout costs one heart, so with three hearts the third timeout ends the
                    // game. Otherwise SaveData(true) replaces the newest save instead of appending
                    // one, which stores the lost heart without adding an undo step.
                    speedHitPoint--;
                    lifeSpeedControler.SetHeart(speedHitPoint);
                    seC.PlayDamageSe();
                    ShakeBoard();
                    if (speedHitPoint <= 0)
                        Finish();
                    else
                        SaveData(true);
                    timer = limitTime; // タイマーをリセットする
                }
            }
        }
        else if (turnStatus == TURN_STATUS.END)
            TurnEnd();
        else if (turnStatus == TURN_STATUS.ANIMATION)
            turnStatus = TURN_STATUS.END;
        else if (turnStatus == TURN_STATUS.START)
            AllCheck();
        else if (turnStatus == TURN_STATUS.MOVEING_NUMBER)
        {
            // Assume every piece is idle, then drop back to MOVEING_NUMBER if any piece still has
            // a non-NONE status; the check repeats each frame until all pieces settle.
            turnStatus = TURN_STATUS.START;
            foreach (NumberController num in numbersInBoard)
            {
                if (num.status != NumberController.NUMBER_STATUS.NONE)
                {
                    turnStatus = TURN_STATUS.MOVEING_NUMBER;
                    break;
                }
            }
        }
    }

    public void ShakeBoard()
    {
        board.GetComponent<Animator>().SetTrigger("Shake");
    }
    /// <summary>
    /// Refills only when every reserve square is empty. If even one slot still holds a group,
    /// nothing is created, so all groups must be used before new ones appear.
    /// </summary>
    private void CreateNumberGroupsOnReserve()
    {
        var rscs = Array.FindAll(reserveSquare, c => c.GetNumberGroup() != null);
        if (rscs.Length > 0)
            return;

        for (int i = 0; i < reserveSquare.Length; i++)
        {
            CreateNumberGroup(reserveSquare[i]);
        }
    }
    /// <summary>
    /// Random.Range with ints excludes the upper bound, so a group has 2 or 3 numbers and onLine is
    /// 0 or 1; AddNumber is told the group is horizontal when onLine is 0. Values come from
    /// GetSetNum, and the group is shown at 70% scale inside the reserve slot.
    /// </summary>
    public virtual void CreateNumberGroup(ReserveSquareController rsc)
    {
        GameObject tempNumGrp = Instantiate(numberGroup);
        int count = UnityEngine.Random.Range(2, 4);
        int onLine = UnityEngine.Random.Range(0, 2);//0...横 1...縦

        tempNumGrp.transform.SetParent(rsc.transform, false);
        for (int i = 0; i < count; i++)
        {
            tempNumGrp.GetComponent<NumberGroupController>().AddNumber(CreateNumber(rsc), onLine == 0);
        }
        tempNumGrp.transform.localScale = new Vector3(0.7f, 0.7f, 1f);

        rsc.SetNumberGroup(tempNumGrp.GetComponent<NumberGroupController>());
    }
    //1つ数字を作る。
    protected NumberController CreateNumber(SquareController rsc)
    {
        GameObject temp = Instantiate(number);
        temp.transform.localScale = Vector2.one;

        NumberController nc = temp.GetComponent<NumberController>();
        // GetSetNum supplies the value and also updates maxColorNumber from the current level.
        nc.SetNumber(GetSetNum());
        nc.X = rsc.X;
        nc.Y = rsc.Y;
        nc.Type = NumberController.NUMBER_TYPE.NUMBER;

        rsc.SetNumber(nc, false, false);
        CreateNumberOption(nc);
        return nc;
    }
    /// <summary>
    /// Hook for subclasses to add to a newly made number; empty here.
    /// </summary>
    protected virtual void CreateNumberOption(NumberController nc)
    {

    }
    /// <summary>
    /// Waits until broken numbers are gone (breakNumberTime plus 0.3 s), then places one obstacle
    /// on a random empty square whose type is exactly SquareController, so squares of derived types
    /// never get one. If no such square is free, it does nothing.
    /// </summary>
    private IEnumerator CreateObstacle()
    {
        yield return new WaitForSeconds(breakNumberTime + .3f);
        var tempSc = Array.FindAll(squares.Cast<SquareController>().ToArray(),
            c => c.GetNumberController() == null && c.GetType().Equals(typeof(SquareController)));
        if (tempSc.Length == 0)//空きマスが無いとき

            yield break;

        int no = UnityEngine.Random.Range(0, tempSc.Length);

        //そのマスを使用する
        GameObject obs = Instantiate(obstacle);
        obs.transform.SetParent(tempSc[no].transform, false);
        obs.transform.localScale = Vector2.one;
        obs.GetComponent<BoxCollider2D>().enabled = false;
        NumberController nc = obs.GetComponent<NumberController>();
        // The value range grows with level: val = floor(level × 1.5), and the value is drawn from
        // max(val − 1, 1) to val inclusive. Level 1 gives val 1 and always the value 1; level 4
        // gives val 6 and a value of 5 or 6.
        int val = Mathf.FloorToInt(this.level * 1.5f);
        int obsNumMin = val - 1;
        if (obsNumMin <= 0)
            obsNumMin = 1;
        nc.Type = NumberController.NUMBER_TYPE.OBSTACLE;
        nc.SetNumber(UnityEngine.Random.Range(obsNumMin, val + 1));
        nc.X = tempSc[no].X;
        nc.Y = tempSc[no].Y;
        numbersInBoard.Add(nc);
        tempSc[no].SetNumber(nc, false, true);
    }
    /// <summary>
    /// The no-argument form returns the current goal, normas[0].
    /// </summary>
    public Norma GetNorma()
    {
        return normas[0];
    }
    public Norma GetNorma(int i)
    {
        return normas[i];
    }

    /// <summary>
    /// Each goal gets a colour from 1 to maxColorNumber − 1 (upper bound exclusive) and a count
    /// from 3 to colCount. With maxColorNumber 3 on a 5-column board, colours are 1 or 2 and counts
    /// are 3 to 5.
    /// </summary>
    protected virtual void SetFirstNormas()
    {
        for (int i = 0; i < normas.Length; i++)
        {
            normas[i] = new Norma(UnityEngine.Random.Range(1, maxColorNumber), UnityEngine.Random.Range(3, colCount + 1));
        }
    }
    /// <summary>
    /// Images 0–3 show goals 0–3, and images 4–7 show the same four goals again; each sprite comes
    /// from NumberDesignMaster's set, indexed by the goal's colorNo.
    /// </summary>
    public void DispNorma()
    {
        int i = 0;
        foreach (Image image in normaImages)
        {
            if (i < 4)
            {
                this.numberSprites = FindObjectOfType<NumberDesignMaster>().GetNumberSprites();
                image.sprite = this.numberSprites[normas[i].colorNo];
            }
            else {
                this.numberSprites = FindObjectOfType<NumberDesignMaster>().GetNumberSprites();
                image.sprite = this.numberSprites[normas[i - 4].colorNo];
            }
            i++;
        }
    }
    /// <summary>
    /// Returns true as soon as one empty square passes JudgeAround. TurnEnd finishes the game when
    /// this returns false.
    /// </summary>
    protected virtual bool Judge()
    {
        SquareController tempSc;
        SquareController[,] tempSquares = squares;
        int col = tempSquares.GetLength(0);
        int row = tempSquares.GetLength(1);

        for (int c = 0; c < col; c++)
        {
            for (int r = 0; r < row; r++)
            {
                tempSc = tempSquares[c, r];
                if (tempSc.GetNumberController() == null && JudgeAround(tempSc))
                {
                    return true;
                }

            }
        }
        return false;
    }
    /// <summary>
    /// Three free squares are needed unless some reserve group has exactly two numbers, in which
    /// case two are enough. Because groups hold two or three numbers, the smallest waiting group
    /// sets the requirement.
    /// </summary>
    private bool JudgeAround(SquareController sc)
    {

        int spacecount = 3; //必要な空きマスの数
        for (int num = 0; num < reserveSquare.Length; num++)
        {
            if (reserveSquare[num].GetNumberGroup() != null && reserveSquare[num].GetNumberGroup().GetNumbers().Count == 2)
            {
                spacecount = 2;
                break;
            }
        }
        return JudgeEmptySpace(sc, spacecount);
    }
    /// <summary>
    /// Checks the neighbours right, left, up and down, and follows only the first free one. For two
    /// squares that is enough. For three, it calls itself on the same square with a direction that
    /// bars the axis already used, so after a free horizontal neighbour it looks only up and down.
    /// Three are therefore reported when the square has a free horizontal neighbour and a free
    /// vertical one, an L shape. GetSquare returns null off the board, which Unity's bool
    /// conversion treats as false.
    /// </summary>
    private bool JudgeEmptySpace(SquareController sc, int spacecount, int direction = 0)
    {
        if (GetSquare(sc.X + 1, sc.Y) && GetSquare(sc.X + 1, sc.Y).GetNumberController() == null && direction != 1 && direction != 2)
        {
            if (spacecount == 2)
                return true;
            return JudgeEmptySpace(sc, 2, 1);
        }
        else if (GetSquare(sc.X - 1, sc.Y) && GetSquare(sc.X - 1, sc.Y).GetNumberController() == null && direction != 1 && direction != 2)
        {
            if (spacecount == 2)
                return true;
            return JudgeEmptySpace(sc, 2, 2);
        }
        else if (GetSquare(sc.X, sc.Y + 1) && GetSquare(sc.X, sc.Y + 1).GetNumberController() == null && direction != 3 && direction != 4)
        {
            if (spacecount == 2)
                return true;
            return JudgeEmptySpace(sc, 2, 3);
        }
        else if (GetSquare(sc.X, sc.Y - 1) && GetSquare(sc.X, sc.Y - 1).GetNumberController() == null && direction != 3 && direction != 4)
        {
            if (spacecount == 2)
                return true;
            return JudgeEmptySpace(sc, 2, 4);
        }
        return false;
    }
    /// <summary>
    /// Registers the piece in numbersInBoard.
    /// </summary>
    public virtual void AddNumber(NumberController nc, bool move = true)
    {
        numbersInBoard.Add(nc);
    }

    /// <summary>
    /// The same delay-then-recheck step as AllCheckGetPoint, but it does not set isGetPoint.
    /// </summary>
    private IEnumerator AfterBreakNumber(int point)
    {
        yield return new WaitForSeconds(breakNumberTime);
        GetPoint(point);
        AllCheck();
    }
    /// <summary>
    /// Default match highlight: starts the Growing animation on each matched number.
    /// </summary>
    protected virtual void RenderLine(List<SquareController> squareLine, bool isX)
    {
        StartCoroutine(GrowingNumber(squareLine));
    }
    /// <summary>
    /// StartCoroutine runs this body up to the first yield at once, so the pieces are collected
    /// before BreakNumber clears their squares in the same frame. Triggers are staggered 0.05 s
    /// apart.
    /// </summary>
    private IEnumerator GrowingNumber(List<SquareController> squareLine)
    {
        List<NumberController> nums = new List<NumberController>();
        foreach (SquareController item in squareLine)
        {
            nums.Add(item.GetNumberController());
        }
        for (int i = 0; i < nums.Count; i++)
        {
            nums[i].GetComponent<Animator>().SetTrigger("Growing");
            yield return new WaitForSeconds(0.05f);
        }
    }
    
    /// <summary>
    /// Forwards to the GimmickTutorial component on the same GameObject.
    /// </summary>
    protected void DispGimmickTutorial(DefaultSquare.SQUARE_TYPE type)
    {
        GetComponent<GimmickTutorial>().DispTutorial(type);
    }
    /// <summary>
    /// Scans rightward from sc over consecutive NUMBER pieces and looks for a run of equal values
    /// at least matchCount long. Each scanned piece is flagged CheckedXInAllCheck, so a later call
    /// starting inside the same stretch returns null at once; AllCheck clears the flags. Once a run
    /// reaches matchCount, the next differing value sets over and the run is kept. Example: values
    /// 2, 2, 2, 2, 3 return the four 2s.
    /// </summary>
    private List<SquareController> CheckX(SquareController sc)
    {
        if (sc.GetNumberController().CheckedXInAllCheck)
            return null;

        List<SquareController> scs = new List<SquareController>();
        int startCol = sc.X;
        scs.Add(sc);

        for (int c = startCol + 1; c < colCount; c++)
        {
            SquareController squareCont = GetNextSquare(c, sc.Y);
            if (squareCont.GetNumberController() && squareCont.GetNumberController().Type == NumberController.NUMBER_TYPE.NUMBER)
            {
                scs.Add(squareCont);
            }
            else
            {
                break;
            }
        }
        int matchedX = 0;
        int tempX = 0;
        List<SquareController> tempScs = new List<SquareController>();
        bool over = false;
        foreach (SquareController item in scs)
        {
            if (tempX == item.GetNumberController().GetNumber() && !over)
            {
                tempScs.Add(item);
                matchedX++;
            }
            else if (matchedX >= matchCount)//4
            {
                over = true;
            }
            else
            {
                tempX = item.GetNumberController().GetNumber();
                matchedX = 1;
                tempScs.Clear();
                tempScs.Add(item);
            }
            item.GetNumberController().CheckedXInAllCheck = true;
        }
        if (tempScs.Count >= matchCount)
            return tempScs;
        else
            return null;
    }
    /// <summary>
    /// Column version of CheckX: it scans upward (growing Y) and uses CheckedYInAllCheck.
    /// </summary>
    private List<SquareController> CheckY(SquareController sc)
    {
        if (sc.GetNumberController().CheckedYInAllCheck)
            return null;

        List<SquareController> scs = new List<SquareController>();

        int startrow = sc.Y;
        scs.Add(sc);
        for (int r = startrow + 1; r < colCount; r++)
        {
            SquareController squareCont = GetNextSquare(sc.X, r);
            if (squareCont.GetNumberController() && squareCont.GetNumberController().Type == NumberController.NUMBER_TYPE.NUMBER)
            {
                scs.Add(squareCont);
            }
            else
            {
                break;
            }
        }
        int added = 0;
        int tempCount = 0;
        List<SquareController> tempScs = new List<SquareController>();
        bool over = false;
        foreach (SquareController item in scs)
        {
            if (tempCount == item.GetNumberController().GetNumber() && !over)
            {
                tempScs.Add(item);
                added++;
            }
            else if (added >= matchCount)
            {
                over = true;
            }
            else
            {
                tempCount = item.GetNumberController().GetNumber();
                added = 1;
                tempScs.Clear();
                tempScs.Add(item);
            }
            item.GetNumberController().CheckedYInAllCheck = true;
        }
        if (tempScs.Count >= matchCount)
            return tempScs;
        else
            return null;
    }

    /// <summary>
    /// Counts pieces of sc's value connected to it through NUMBER neighbours, not counting sc
    /// itself. direction names the step that led here (2 after moving right, 1 after moving left, 4
    /// after moving up, 3 after moving down) and blocks only the square just left, since no visited
    /// set is kept; loopcount caps the depth at colCount. Example: four equal values in a row,
    /// starting at the left end, count 1 for the right neighbour plus 2 further along, giving 3.
    /// </summary>
    private int CheckMatchSum(SquareController sc, int direction, int loopcount)
    {
        int Count = 0;
        int i = sc.X;
        if (loopcount == colCount)
            return Count;
        if (direction != 1 && i + 1 < colCount)
        {
            SquareController target = GetNextSquare(i + 1, sc.Y);
            if (target.GetNumberController() && target.GetNumberController().Type == NumberController.NUMBER_TYPE.NUMBER && sc.GetNumberController().GetNumber() == target.GetNumberController().GetNumber())
            {
                Count++;
                Count = Count + CheckMatchSum(target, 2, loopcount + 1);
            }
        }
        if (direction != 2 && i - 1 >= 0)
        {
            SquareController target = GetNextSquare(i - 1, sc.Y);
            if (target.GetNumberController() && target.GetNumberController().Type == NumberController.NUMBER_TYPE.NUMBER && sc.GetNumberController().GetNumber() == target.GetNumberController().GetNumber())
            {
                Count++;
                Count = Count + CheckMatchSum(target, 1, loopcount + 1);
            }
        }
        int j = sc.Y;
        if (direction != 3 && j + 1 < colCount)
        {
            SquareController target = GetNextSquare(sc.X, j + 1);
            if (target.GetNumberController() && target.GetNumberController().Type == NumberController.NUMBER_TYPE.NUMBER && sc.GetNumberController().GetNumber() == target.GetNumberController().GetNumber())
            {
                Count++;
                Count = Count + CheckMatchSum(target, 4, loopcount + 1);
            }
        }
        if (direction != 4 && j - 1 >= 0)
        {
            SquareController target = GetNextSquare(sc.X, j - 1);
            if (target.GetNumberController() && target.GetNumberController().Type == NumberController.NUMBER_TYPE.NUMBER && sc.GetNumberController().GetNumber() == target.GetNumberController().GetNumber())
            {
                Count++;
                Count = Count + CheckMatchSum(target, 3, loopcount + 1);
            }
        }
        return Count;
    }
    /// <summary>
    /// Builds a cross through sc: sc plus the unbroken runs of its value to the right, left, up and
    /// down. The clear test is separate: CheckMatchSum + 1 counts the whole connected group, which
    /// may bend, and must reach matchCount. Example: an L made of a corner, one square to its right
    /// and two above it gives a sum of 3 from the corner; 3 + 1 = 4, and the cross returned holds
    /// all four squares.
    /// </summary>
    private List<SquareController> CheckXY(SquareController sc)
    {
        List<SquareController> scs = new List<SquareController>();
        int startCol = sc.X;
        scs.Add(sc);

        for (int c = startCol + 1; c < colCount; c++)
        {
            SquareController squareCont = GetNextSquare(c, sc.Y);
            if (squareCont.GetNumberController() && squareCont.GetNumberController().Type == NumberController.NUMBER_TYPE.NUMBER
                && sc.GetNumberController().GetNumber() == squareCont.GetNumberController().GetNumber())
            {
                scs.Add(squareCont);
            }
            else
            {
                break;
            }
        }

        for (int c = startCol - 1; c >= 0; c--)
        {
            SquareController squareCont = GetNextSquare(c, sc.Y);
            if (squareCont.GetNumberController() && squareCont.GetNumberController().Type == NumberController.NUMBER_TYPE.NUMBER
                && sc.GetNumberController().GetNumber() == squareCont.GetNumberController().GetNumber())
            {
                scs.Add(squareCont);
            }
            else
            {
                break;
            }
        }
        int startrow = sc.Y;

        for (int r = startrow + 1; r < colCount; r++)
        {
            SquareController squareCont = GetNextSquare(sc.X, r);
            if (squareCont.GetNumberController() && squareCont.GetNumberController().Type == NumberController.NUMBER_TYPE.NUMBER
               && sc.GetNumberController().GetNumber() == squareCont.GetNumberController().GetNumber())
            {
                scs.Add(squareCont);
            }
            else
            {
                break;
            }
        }

        for (int r = startrow - 1; r >= 0; r--)
        {
            SquareController squareCont = GetNextSquare(sc.X, r);
            if (squareCont.GetNumberController() && squareCont.GetNumberController().Type == NumberController.NUMBER_TYPE.NUMBER
               && sc.GetNumberController().GetNumber() == squareCont.GetNumberController().GetNumber())
            {
                scs.Add(squareCont);
            }
            else
            {
                break;
            }
        }
        if (CheckMatchSum(sc, 0, 0) + 1 >= matchCount)
            return scs;
        else
            return null;
    }
    /// <summary>
    /// One pass of match resolution. The CheckX/CheckY flags are reset, then each square holding a
    /// NUMBER not yet in sqs is tested with CheckXY. Squares already listed are skipped, but other
    /// squares of a bent group start their own cross, so a square can appear in sqs more than once.
    /// Matches are highlighted, neighbouring obstacles are damaged and the pieces are broken. 10
    /// points per listed square are paid after a delay that also reruns AllCheck, so chains resolve
    /// step by step.
    /// </summary>
    public virtual void AllCheck()
    {
        turnStatus = TURN_STATUS.CALCLATING;
        List<SquareController> sqs = new List<SquareController>();
        int point = 0;
        SquareController tempSc;
        SquareController[,] tempSquares = squares;
        int colLength = tempSquares.GetLength(0);
        int rowLength = tempSquares.GetLength(1);

        for (int c = 0; c < colLength; c++)
        {
            for (int r = 0; r < rowLength; r++)
            {
                tempSc = tempSquares[c, r];
                if (tempSc.GetNumberController())
                {
                    tempSc.GetNumberController().CheckedXInAllCheck = false;
                    tempSc.GetNumberController().CheckedYInAllCheck = false;
                }
            }
        }
        for (int col = 0; col < colCount; col++)
        {
            for (int row = 0; row < colCount; row++)
            {
                if (squares[col, row].GetNumberController() && squares[col, row].GetNumberController().Type == NumberController.NUMBER_TYPE.NUMBER && !sqs.Exists(c => c == squares[col, row]))
                {
                    List<SquareController> temp = CheckXY(squares[col, row]);

                    if (temp != null)
                    {
                        RenderLine(temp, true);
                        sqs.AddRange(temp);
                        // Counts accepted crosses, one per match found, not squares.
                        deleteCount++;
                    }
                }
            }
        }

        if (sqs.Count > 0)
        {
            point += sqs.Count * 10;
            // Obstacle damage must come before BreakNumber, which clears the square's piece
            // reference that DamageNextObstract reads for the damage value.
            DamageNextObstract(sqs);
            BreakNumber(sqs);
        }

        // When points were found, the delayed AllCheckGetPoint continues the chain; when nothing
        // scored, the chain is over and EndCalclate decides what follows.
        if (point > 0)
            GetPointAllCheck(point);
        else if (turnStatus == TURN_STATUS.CALCLATING)
            EndCalclate();
    }
    /// <summary>
    /// After a scoring chain, the first call counts one level-up step, clears isGetPoint and runs
    /// one more delayed AllCheck. That pass normally finds nothing and comes back here with
    /// isGetPoint false, which moves the turn to ANIMATION and applies any pending level-up.
    /// levelUpCountDown thus grows once per scoring turn, however long the chain.
    /// </summary>
    protected virtual void EndCalclate()
    {
        if (isGetPoint)
        {
            levelUpCountDown++;
            isGetPoint = false;
            StartCoroutine(NextNormaCheck());
        }
        else
        {
            turnStatus = TURN_STATUS.ANIMATION;
            if (levelUpCountDown >= levelUpCount)
                LevelUp();
        }
    }
    IEnumerator NextNormaCheck()
    {
        yield return new WaitForSeconds(breakNumberTime);
        AllCheck();
    }
    /// <summary>
    /// Points are not added now; the coroutine adds them after breakNumberTime and then reruns
    /// AllCheck to look for further matches.
    /// </summary>
    protected virtual void GetPointAllCheck(int point)
    {
        StartCoroutine(AllCheckGetPoint(point));
        isGetPoint = true;
    }
    IEnumerator AllCheckGetPoint(int point)
    {
        yield return new WaitForSeconds(breakNumberTime);
        GetPoint(point);

        AllCheck();
    }
    /// <summary>
    /// Example: with levelUpCount 3, the third scoring turn raises level 1 to 2, and SetLevel then
    /// recomputes the threshold.
    /// </summary>
    void LevelUp()
    {
        level++;
        levelUpCountDown = 0;
        SetLevel();
    }
    /// <summary>
    /// The threshold is 3 + level / 5 with integer division, capped at 7: levels 1–4 need 3 scoring
    /// turns, level 12 needs 5, and level 20 and above need 7.
    /// </summary>
    protected void SetLevel(bool all = false)
    {
        levelUpCount = 3 + (level / 5);
        if (levelUpCount > 7)
            levelUpCount = 7;
    }
    /// <summary>
    /// Every non-NUMBER piece next to a matched square is cast to ObstacleController and damaged by
    /// the matched number's value. An obstacle next to two matched squares is damaged once for
    /// each.
    /// </summary>
    private void DamageNextObstract(List<SquareController> scs)
    {
        foreach (SquareController sc in scs)
        {
            List<SquareController> aroundScs = GetNextSquare(sc);
            foreach (SquareController aroundSc in aroundScs)
            {
                if (aroundSc.GetNumberController() && aroundSc.GetNumberController().Type != NumberController.NUMBER_TYPE.NUMBER)
                {
                    ObstacleController oc = (ObstacleController)aroundSc.GetNumberController();
                    oc.Damage(sc.GetNumberController().GetNumber());
                }
            }
        }
    }
    /// <summary>
    /// Finds the up, down, left and right squares by coordinate search over the whole grid.
    /// Off-board neighbours are absent, so edge squares give two or three.
    /// </summary>
    private List<SquareController> GetNextSquare(SquareController sc)
    {
        List<SquareController> scs = new List<SquareController>();
        SquareController up = System.Array.Find(squares.Cast<SquareController>().ToArray(), c => c.X == sc.X && c.Y == sc.Y + 1);
        if (up)
            scs.Add(up);
        SquareController down = System.Array.Find(squares.Cast<SquareController>().ToArray(), c => c.X == sc.X && c.Y == sc.Y - 1);
        if (down)
            scs.Add(down);
        SquareController left = System.Array.Find(squares.Cast<SquareController>().ToArray(), c => c.X == sc.X - 1 && c.Y == sc.Y);
        if (left)
            scs.Add(left);
        SquareController right = System.Array.Find(squares.Cast<SquareController>().ToArray(), c => c.X == sc.X + 1 && c.Y == sc.Y);
        if (right)
            scs.Add(right);
        return scs;
    }
    /// <summary>
    /// Like CheckXY's cross but without the value test: sc plus the unbroken runs of NUMBER pieces
    /// in all four directions.
    /// </summary>
    private List<SquareController> GetConnectSquare(SquareController sc)
    {
        List<SquareController> scs = new List<SquareController>();
        scs.Add(sc);
        int startCol = sc.X;

        for (int c = startCol + 1; c < colCount; c++)
        {
            SquareController squareCont = GetNextSquare(c, sc.Y);
            if (squareCont.GetNumberController() && squareCont.GetNumberController().Type == NumberController.NUMBER_TYPE.NUMBER)
            {
                scs.Add(squareCont);
            }
            else
            {
                break;
            }
        }

        for (int c = startCol - 1; c >= 0; c--)
        {
            SquareController squareCont = GetNextSquare(c, sc.Y);
            if (squareCont.GetNumberController() && squareCont.GetNumberController().Type == NumberController.NUMBER_TYPE.NUMBER)
            {
                scs.Add(squareCont);
            }
            else
            {
                break;
            }
        }
        int startrow = sc.Y;

        for (int r = startrow + 1; r < colCount; r++)
        {
            SquareController squareCont = GetNextSquare(sc.X, r);
            if (squareCont.GetNumberController() && squareCont.GetNumberController().Type == NumberController.NUMBER_TYPE.NUMBER)
            {
                scs.Add(squareCont);
            }
            else
            {
                break;
            }
        }

        for (int r = startrow - 1; r >= 0; r--)
        {
            SquareController squareCont = GetNextSquare(sc.X, r);
            if (squareCont.GetNumberController() && squareCont.GetNumberController().Type == NumberController.NUMBER_TYPE.NUMBER)
            {
                scs.Add(squareCont);
            }
            else
            {
                break;
            }
        }
        return scs;
    }
    /// <summary>
    /// Linear search over all squares by X and Y; returns null when the coordinate is off the
    /// board.
    /// </summary>
    SquareController GetNextSquare(int nextX, int nextY)
    {
        return Array.Find(squares.Cast<SquareController>().ToArray(), c => c.X == nextX && c.Y == nextY);
    }

    /// <summary>
    /// Updates both score texts; DispHighScore may then store the new best at once.
    /// </summary>
    public virtual void GetPoint(int point)  //ポイントを加算する
    {
        score += point;
        scoreText.text = score.ToString("#,##0");
        resultScoreText.text = "得点：" + score.ToString("#,##0");
        DispHighScore();
    }
    /// <summary>
    /// The key combines mode and board size, so mode 1 on a 5-column board uses "HighScore1_5". The
    /// comparison is &lt;=, so equalling the stored best also sets isHighScore and rewrites the
    /// stored value.
    /// </summary>
    protected virtual void DispHighScore()
    {
        var highScore = PlayerPrefs.GetInt("HighScore" + mode + "_" + colCount, 0);
        if (highScore <= score)//ハイスコアより高いとき
        {
            PlayerPrefs.SetInt("HighScore" + mode + "_" + colCount, score);
            highScoreText.text = score.ToString("#,##0");
            if (resultBestText)//待合で表示していた場合
                resultBestText.text = score.ToString("#,##0");
            isHighScore = true;
        }
    }
    /// <summary>
    /// Adds to this game's coins and to the displayed total. count may be negative, which
    /// Initialize uses to zero the game's coins; CoinMaster's total changes only in AfterFinish.
    /// </summary>
    public void GetCoin(int count)
    {
        coin += count;
        gettingcoinText.text = coin.ToString("#,##0") + " ネコイン獲得！";
        totalcoinCount += count;
        TotalCoinText.text = totalcoinCount.ToString();
    }
    /// <summary>
    /// The null check skips squares already cleared, which happens when a square appears twice in
    /// the list.
    /// </summary>
    private void BreakNumber(List<SquareController> scs)//数字を消去する
    {
        foreach (SquareController sc in scs)
        {
            if (sc.GetNumberController())
                DestroyNumber(sc.GetNumberController());
        }
    }
    /// <summary>
    /// Logical removal happens now: the square is cleared and the piece leaves numbersInBoard, so
    /// the next check no longer sees it. The visual removal follows breakNumberTime later in
    /// DropNumber.
    /// </summary>
    public void DestroyNumber(NumberController nc, bool immediately = false)
    {
        seC.PlayPreEraseSe();
        nc.GetSquare().SetNumber(null, false, true);
        numbersInBoard.Remove(nc);

        StartCoroutine(DropNumber(nc.gameObject));
    }
    /// <summary>
    /// Numbers play Explode and obstacles run BreakObstacle; the object is destroyed a further 0.5
    /// s later.
    /// </summary>
    private void DropNumberExec(GameObject numObj)
    {
        if (numObj.GetComponent<NumberController>().Type == NumberController.NUMBER_TYPE.NUMBER)
            numObj.GetComponent<Animator>().SetTrigger("Explode");
        else
            numObj.GetComponent<ObstacleController>().BreakObstacle();
        Destroy(numObj, .5f);
    }

    private IEnumerator DropNumber(GameObject numObj)
    {
        yield return new WaitForSeconds(breakNumberTime);
        DropNumberExec(numObj);
        seC.PlayEraseSe();
    }

    /// <summary>
    /// Lays out colCount × colCount squares centred on the board sprite. Example with colCount 5,
    /// gap 0.2 and a 10-unit board: squareSize = 9.6 / 5 − 0.2 = 1.72, squareWidth = 1.92, used
    /// width = 1.72 × 5 + 0.2 × 4 = 9.4, leaving 0.3 of margin on each side. The first centre lies
    /// 5 − 0.3 − 0.86 = 3.84 from the board centre, and centres are 1.92 apart.
    /// </summary>
    protected virtual void CreateBoard()
    {
        // Seven-column boards use a gap of 0.03 instead of 0.2, and the value stays set for this
        // instance.
        if (colCount == 7)
            squareOffset = .03f;
        squares = new SquareController[colCount, colCount];
        float boardWidth = board.GetComponent<SpriteRenderer>().bounds.size.x;
        float squareSize = (boardWidth - squareOffset * 2) / colCount - squareOffset; //マスとマスの間隔を除いた1マスあたり
        float squareWidth = (boardWidth - squareOffset * 2) / colCount;   //マスとマスの間隔まで含めた1マスあたり
        float scaleRate = squareSize / square.GetComponent<SpriteRenderer>().bounds.size.x;//生成時にかける倍率
        float usedBoardWidth = squareSize * colCount + squareOffset * (colCount - 1);
        Vector2 startPos = new Vector2(
            board.transform.position.x - boardWidth / 2 + (boardWidth - usedBoardWidth) / 2 + squareSize / 2,
            board.transform.position.y - boardWidth / 2 + (boardWidth - usedBoardWidth) / 2 + squareSize / 2
        );
        for (int row = 0; row < colCount; row++)
        {
            for (int col = 0; col < colCount; col++)
            {
                GameObject tempObj = Instantiate(square);
                Vector2 boardScSiz = tempObj.GetComponent<BoxCollider2D>().size;
                tempObj.transform.localScale = new Vector2(scaleRate, scaleRate);
                Vector2 newPos = startPos;
                newPos.x += (squareSize + squareOffset) * col;
                newPos.y += (squareSize + squareOffset) * row;
                // localPosition is set while the object has no parent, so it acts as a world
                // position, and SetParent keeps the world position by default.
                tempObj.transform.localPosition = newPos;
                tempObj.name = "Square_" + col + "_" + row;
                tempObj.transform.SetParent(board.transform);
                tempObj.GetComponent<SquareController>().X = col;
                tempObj.GetComponent<SquareController>().Y = row;
                // Colliders are sized to squareWidth in world units, which includes the gap, so
                // neighbouring colliders meet with no space between them.
                boardScSiz.x = squareWidth / scaleRate;
                boardScSiz.y = squareWidth / scaleRate;
                tempObj.GetComponent<BoxCollider2D>().size = boardScSiz;
                squares[col, row] = tempObj.GetComponent<SquareController>();
            }
        }

        // Equals the step between square centres (1.92 in the example above).
        numberDistance = squareSize + squareOffset;
    }

    protected float squareOffset = 0.2f;//マス目同士の間隔

    /// <summary>
    /// Stops play and hands off to JudgeFinish, which in this class goes straight to GameOver.
    /// </summary>
    private void Finish()
    {
        isPlaying = false;
        isFinished = true;

        JudgeFinish();
    }
    protected virtual void JudgeFinish()
    {

        GameOver();
    }
    /// <summary>
    /// Shows the panel and reports the score; AfterFinish then banks the coins and deletes the
    /// save, so the next Start begins a new game.
    /// </summary>
    public virtual void GameOver()
    {
        DispGameOverPanel();
        RecordHighScore();
        AfterFinish();
    }

    protected void AfterFinish()
    {
        FindObjectOfType<CoinMaster>().AddCoin(coin);
        if (PlayerPrefs.HasKey("Save"))
            PlayerPrefs.DeleteKey("Save");
        SaveTotalPlayTime();
    }
    /// <summary>
    /// Play time is logged in whole minutes, so 125 seconds logs 2. The leaderboard is written only
    /// when this game set a high score.
    /// </summary>
    protected virtual void RecordHighScore()
    {
        GAManager gaManager = FindObjectOfType<GAManager>();
        gaManager.GaPlayLog(score, level, Mathf.FloorToInt(playTime / 60));

        if (isHighScore)
        {
            gaManager.GaHighScoreLog(level);

            WriteLeaderBoard(score);
        }
    }

    protected virtual void DispGameOverPanel()
    {
        finishPanel.SetActive(true);
        finishAnim.SetTrigger("Finish");
        seC.PlayFinishSe();
    }
    /// <summary>
    /// The board ID depends on platform, board size and mode. Sizes other than 4, 5 and 7 fall back
    /// to the endless 5-column board, and on other platforms the ID stays empty. Reporting needs an
    /// authenticated local user and a positive score, and the result callback does nothing with
    /// success.
    /// </summary>
    private void WriteLeaderBoard(int newScore)
    {
        string id = string.Empty;
        //Android用
        if (Application.platform == RuntimePlatform.Android)
            switch (colCount)
            {
                case 4:
                    if (mode == 0)
                        id = "YOUR_LEADERBOARD_ID_ENDLESS_4";
                    else
                        id = "YOUR_LEADERBOARD_ID_SPEED_4";
                    break;
                case 5:
                    if (mode == 0)
                        id = "YOUR_LEADERBOARD_ID_ENDLESS_5";
                    else
                        id = "YOUR_LEADERBOARD_ID_SPEED_5";
                    break;
                case 7:
                    if (mode == 0)
                        id = "YOUR_LEADERBOARD_ID_ENDLESS_7";
                    else
                        id = "YOUR_LEADERBOARD_ID_SPEED_7";
                    break;
                default:
                    id = "YOUR_LEADERBOARD_ID_ENDLESS_5";
                    break;
            }
        //iOS用
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
            switch (colCount)
            {
                case 4:
                    if (mode == 0)
                        id = "addition_endless4";
                    else
                        id = "addition_speed4";
                    break;
                case 5:
                    if (mode == 0)
                        id = "addition_endless5";
                    else
                        id = "addition_speed5";
                    break;
                case 7:
                    if (mode == 0)
                        id = "addition_endless7";
                    else
                        id = "addition_speed7";
                    break;
                default:
                    id = "addition_endless5";
                    break;
            }

        if (Social.localUser.authenticated && newScore > 0)
        {
            Social.ReportScore(newScore, id, (bool success) => { });
        }
    }
    /// <summary>
    /// Returns the live list, so a caller's changes affect the board bookkeeping; the typed
    /// overload returns a new filtered list.
    /// </summary>
    public List<NumberController> GetNumbers()
    {
        return numbersInBoard;
    }
    public List<NumberController> GetNumbers(NumberController.NUMBER_TYPE type)
    {
        return numbersInBoard.FindAll(c => c.Type == type);
    }
    /// <summary>
    /// Restarts the mode 1 countdown at limitTime, without the first-turn bonus.
    /// </summary>
    public void ResetTimer()
    {
        timer = limitTime;
    }

    public int GetLevel()
    {
        return level;
    }
    public float GetPlayTime()
    {
        return playTime;
    }

    public int GetScore()
    {
        return score;
    }
    /// <summary>
    /// Adds to the stored total rather than setting it, so each call adds the full playTime again.
    /// </summary>
    public void SaveTotalPlayTime()
    {
        PlayerPrefs.SetFloat("PlayTime", PlayerPrefs.GetFloat("PlayTime", 0) + playTime);
    }

    /// <summary>
    /// After t seconds, fires the trigger, then adds the points and coins.
    /// </summary>
    private IEnumerator StartAnimation(Animator anim, string trigger, float t, int point, int coinCount)
    {
        yield return new WaitForSeconds(t);
        anim.SetTrigger(trigger);
        GetPoint(point);
        GetCoin(coinCount);
    }
    /// <summary>
    /// After t seconds, clears animating and sets END, which makes Update run TurnEnd.
    /// </summary>
    private IEnumerator ChangeStatus(float t)
    {
        yield return new WaitForSeconds(t);
        animating = false;
        turnStatus = TURN_STATUS.END;
    }

    /// <summary>
    /// Closes a turn: resets the per-turn combo and cross counters, refills the reserve if all
    /// slots are empty, restarts the mode 1 timer and returns to NONE. Judge then runs against the
    /// refilled reserve. If no group fits, the game finishes; otherwise a new save entry is
    /// appended and becomes the next undo point.
    /// </summary>
    public virtual void TurnEnd()
    {
        turnCount++;
        combo = false;
        comboCount = 0;
        crossCount = 0;
        CreateNumberGroupsOnReserve();
        if (mode == 1)
        {
            timer = limitTime;
        }
        turnStatus = TURN_STATUS.NONE;//移動可能に戻す
        if (!Judge())
            Finish();
        else
        {
            SaveData();
        }
    }

    #region Save
    /// <summary>
    /// Shows the mode 1 hearts; SetHeart receives speedHitPoint.
    /// </summary>
    public HeartController lifeSpeedControler;
    protected SeController seC;
    protected int turnCount = 0;   //現在のターンを記録
    /// <summary>
    /// Number of saves in the stored history after the last write or load, at most two; read
    /// through GetSaveCount.
    /// </summary>
    private int saveCount = 0;


    /// <summary>
    /// SetAll reads back all of these fields except sceneName.
    /// </summary>
    protected virtual void SaveHeader(Save s)
    {
        s.sceneName = SceneManager.GetActiveScene().name;
        s.colCount = colCount;
        s.mode = mode;
        s.score = score;
        s.normas = normas;
        s.RandomiseColor = RandomiseColor;
        s.isHighScore = isHighScore;
        s.deleteCount = deleteCount;
        s.levelUpCountDown = levelUpCountDown;
        s.level = level;
        s.turnCount = turnCount;
        s.coin = coin;
        s.playTime = playTime;
        s.hitpoint = speedHitPoint;
    }
    /// <summary>
    /// Records every board piece with its position, value, type and target flag, then each reserve
    /// slot. Only groups of two or three numbers are written, and an empty slot is stored as null.
    /// </summary>
    protected virtual void SaveNumbers(Save s)
    {
        foreach (NumberController num in numbersInBoard)
        {
            s.numbersInBoard.Add(new SaveNumber(num.X, num.Y, num.GetNumber(), num.Type, num.GetTarget()));
        }

        for (int i = 0; i < reserveSquare.Length; i++)
        {
            if (reserveSquare[i].GetNumberGroup())
            {
                NumberGroupController group = reserveSquare[i].GetNumberGroup();
                if (group.GetNumbers().Count == 2)
                    s.numbersInReserveSc[i] = new SaveNumberGroup(group.X, group.GetRotate(),
                new SaveNumber[2]{new SaveNumber(group.GetNumbers()[0].X, group.GetNumbers()[0].Y,group.GetNumbers()[0].GetNumber(), group.GetNumbers()[0].Type, group.GetNumbers()[0].GetTarget()),
                new SaveNumber(group.GetNumbers()[1].X, group.GetNumbers()[1].Y,group.GetNumbers()[1].GetNumber(), group.GetNumbers()[1].Type, group.GetNumbers()[1].GetTarget())});
                else if (group.GetNumbers().Count == 3)
                    s.numbersInReserveSc[i] = new SaveNumberGroup(group.X, group.GetRotate(),
                new SaveNumber[3]{new SaveNumber(group.GetNumbers()[0].X, group.GetNumbers()[0].Y,group.GetNumbers()[0].GetNumber(), group.GetNumbers()[0].Type, group.GetNumbers()[0].GetTarget()),
                new SaveNumber(group.GetNumbers()[1].X, group.GetNumbers()[1].Y,group.GetNumbers()[1].GetNumber(), group.GetNumbers()[1].Type, group.GetNumbers()[1].GetTarget()),
                new SaveNumber(group.GetNumbers()[2].X, group.GetNumbers()[2].Y,group.GetNumbers()[2].GetNumber(), group.GetNumbers()[2].Type, group.GetNumbers()[2].GetTarget())});
            }
            else
            {
                s.numbersInReserveSc[i] = null;
            }

        }
    }

    /// <summary>
    /// Clears each piece's square and destroys the piece, then empties the list, so restored pieces
    /// are not added on top of old ones.
    /// </summary>
    private void InitializeBoard()
    {
        foreach (NumberController num in numbersInBoard)
        {
            num.GetSquare().SetNumber(null, false, true);
            Destroy(num.gameObject);
        }
        numbersInBoard.Clear();
    }
    /// <summary>
    /// Rebuilds a saved reserve group from its values only; AddNumber arranges the numbers, then
    /// the saved rotation is applied.
    /// </summary>
    private void CreateReserveNumberGroup(SaveNumberGroup sGrp, ReserveSquareController rsc)
    {
        GameObject tempNumGrp = Instantiate(numberGroup);
        int count = sGrp.numbers.Length;

        tempNumGrp.transform.SetParent(rsc.transform, false);
        for (int i = 0; i < count; i++)
        {
            tempNumGrp.GetComponent<NumberGroupController>().AddNumber(CreateReserveNumber(sGrp.numbers[i].number, rsc), false);
        }
        tempNumGrp.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
        tempNumGrp.GetComponent<NumberGroupController>().SetRotate(sGrp.rotate);
        rsc.SetNumberGroup(tempNumGrp.GetComponent<NumberGroupController>());
    }
    /// <summary>
    /// Like CreateNumber(SquareController) but with a given value and without the
    /// CreateNumberOption step.
    /// </summary>
    private NumberController CreateReserveNumber(int num, ReserveSquareController rsc)
    {
        GameObject temp = Instantiate(number);
        temp.transform.localScale = Vector2.one;

        NumberController nc = temp.GetComponent<NumberController>();
        nc.SetNumber(num);
        nc.X = rsc.X;
        nc.Y = rsc.Y;
        nc.Type = NumberController.NUMBER_TYPE.NUMBER;
        rsc.SetNumber(nc, true, true);
        return nc;
    }
    /// <summary>
    /// Written by GetSetNum and read by SetFirstNormas, so it stays 0 until a number has been
    /// generated.
    /// </summary>
    protected int maxColorNumber;
    /// <summary>
    /// The highest value is level / 5 clamped to 3..6, and the result runs from 1 to that value
    /// inclusive: levels 1–19 give 1–3, level 20 gives 1–4, and level 30 and above give 1–6.
    /// </summary>
    public virtual int GetSetNum()
    {
        maxColorNumber = (level / 5);
        if (maxColorNumber < 3)
            maxColorNumber = 3;
        if (maxColorNumber > 6)
            maxColorNumber = 6;
        return UnityEngine.Random.Range(1, maxColorNumber + 1);

    }
    /// <summary>
    /// Used when restoring a save: places a number with its saved value and target flag through
    /// DropOffOnSc rather than SetNumber.
    /// </summary>
    protected void CreateNumber(int num, SquareController sc, bool isTarget)
    {
        GameObject temp = Instantiate(number);
        temp.transform.localScale = Vector2.one;

        NumberController nc = temp.GetComponent<NumberController>();
        nc.SetNumber(num);
        nc.Type = NumberController.NUMBER_TYPE.NUMBER;
        nc.DropOffOnSc(sc, false);
        nc.SetTarget(isTarget);
    }
    /// <summary>
    /// Restores an obstacle of the saved type and value directly on its square at 4× scale,
    /// registering it in numbersInBoard and on the square.
    /// </summary>
    protected virtual NumberController CreateObstacle(int num, SquareController sc, NumberController.NUMBER_TYPE type, bool isTarget)
    {
        GameObject temp = Instantiate(obstacle);
        temp.transform.SetParent(sc.transform, false);
        temp.transform.localScale = Vector2.one * 4;
        temp.GetComponent<BoxCollider2D>().enabled = false;

        NumberController nc = temp.GetComponent<NumberController>();
        nc.Type = type;
        nc.SetNumber(num);
        nc.X = sc.X;
        nc.Y = sc.Y;
        nc.SetTarget(isTarget);
        numbersInBoard.Add(nc);
        sc.SetNumber(nc, false, true);
        return nc;
    }
    /// <summary>
    /// The same coordinate search as GetNextSquare; JudgeEmptySpace relies on it returning null off
    /// the board.
    /// </summary>
    public SquareController GetSquare(int X, int Y)
    {
        return System.Array.Find(squares.Cast<SquareController>().ToArray(), c => c.X == X && c.Y == Y);
    }

    public void DeleteSave()
    {
        if (PlayerPrefs.HasKey("Save"))
            PlayerPrefs.DeleteKey("Save");
    }
    /// <summary>
    /// Overrides of SaveHeader and SaveNumbers fill the same Save object.
    /// </summary>
    protected virtual Save CreateSaveData()
    {
        Save s = new Save();
        SaveHeader(s);
        SaveNumbers(s);

        return s;
    }
    /// <summary>
    /// With overwrite true the newest entry is replaced instead of a new one being added; the
    /// timeout path in Update uses this.
    /// </summary>
    public virtual void SaveData(bool overwrite = false)
    {
        SaveGroupData(CreateSaveData(), overwrite);
    }
    /// <summary>
    /// Keeps only the two newest saves. Example: [A, B] plus C gives [A, B, C], then the oldest is
    /// removed, leaving [B, C]; with overwrite, [A, B] becomes [A, C]. A missing or empty history
    /// always gets an append.
    /// </summary>
    public virtual void SaveGroupData(Save s, bool overwrite)
    {
        SaveGroup sg = LoadGroupData();
        //初回起動時
        if (sg == null)
            sg = new SaveGroup();

        //最後にセーブしたデータを上書きする、または、一度もセーブしていない時はそのまま、
        if (!overwrite || sg.saves.Count == 0)
        {
            sg.saves.Add(s);
        }
        else
        {
            sg.saves[sg.saves.Count - 1] = s;
        }
        //SAVE数が3以上の場合はリストの大きさ増加を防ぐために古いSAVEを削除する
        if (sg.saves.Count > 2)
        {
            int count = sg.saves.Count - 2;
            for (int i = 0; i < count; i++)
                sg.saves.RemoveAt(0);
        }
        saveCount = sg.saves.Count;
        SaveGroupData(sg);
    }
    /// <summary>
    /// Serialises the whole history with JsonUtility under the "Save" key and writes PlayerPrefs to
    /// disk.
    /// </summary>
    protected virtual void SaveGroupData(SaveGroup sg)
    {
        PlayerPrefs.SetString("Save", JsonUtility.ToJson(sg));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Restores the save count steps back, then drops that many entries from the end so the
    /// restored save becomes the newest. Example: history [B, C] with count 1 loads B and leaves
    /// [B].
    /// </summary>
    public void TurnsBack(int count)
    {
        // Score, coins, play time, board numbers and reserve groups are cleared first. This way CreateAll
        // rebuilds from an empty board rather than adding on top.
        Initialize();
        CreateAll(count);
        SaveGroup sg = LoadGroupData();
        for (int i = 0; i < count; i++)
        {
            sg.saves.RemoveAt(sg.saves.Count - 1);
        }
        saveCount = sg.saves.Count;
        SaveGroupData(sg);
    }
    /// <summary>
    /// Hearts left in mode 1: 3 for a new game, taken from the save on resume.
    /// </summary>
    private int speedHitPoint;
    /// <summary>
    /// Level, turn count and goals are not reset here; CreateAll restores them from the save.
    /// </summary>
    private void Initialize()
    {
        score = 0;
        isHighScore = false;
        playTime = 0f;
        GetCoin(-coin);
        InitializeBoard();
        foreach (ReserveSquareController rsc in reserveSquare)
        {
            if (rsc.GetNumberGroup())
            {
                Destroy(rsc.GetNumberGroup().gameObject);
                rsc.SetNumber(null, false, true);
            }
        }
    }
    /// <summary>
    /// preCount counts steps back from the newest save and is clamped to the oldest: with two
    /// saves, 0 returns the newest, and any value of 1 or more returns the oldest.
    /// </summary>
    protected Save LoadData(int preCount)
    {
        SaveGroup sg = LoadGroupData();
        if (sg != null && sg.saves.Count != 0 && preCount >= sg.saves.Count)
            preCount = sg.saves.Count - 1;
        saveCount = sg.saves.Count;
        return sg.saves[sg.saves.Count - 1 - preCount];
    }
    /// <summary>
    /// Returns null when nothing has been saved.
    /// </summary>
    protected virtual SaveGroup LoadGroupData()
    {
        SaveGroup temp = null;

        string jsonStr = PlayerPrefs.GetString("Save", string.Empty);
        if (jsonStr != string.Empty)
        {
            temp = JsonUtility.FromJson<SaveGroup>(jsonStr);
        }
        return temp;
    }
    protected void CreateAll()
    {
        CreateAll(0);
    }


    /// <summary>
    /// Restores a game from a save. The displayed best is the saved score when that game held the
    /// high score, otherwise the stored best for its mode and size. Board pieces are rebuilt after
    /// InitializeBoard, and reserve groups are rebuilt only for entries that have numbers, each in
    /// the reserve square indexed by the group's X.
    /// </summary>
    protected virtual void SetAll(Save s)
    {
        colCount = s.colCount;
        mode = s.mode;
        score = s.score;
        scoreText.text = score.ToString("#,##0");
        isHighScore = s.isHighScore;
        int highScore;
        if (isHighScore)
            highScore = score;
        else
            highScore = PlayerPrefs.GetInt("HighScore" + mode + "_" + colCount, 0);
        highScoreText.text = highScore.ToString("#,##0");
        if (resultBestText)
            resultBestText.text = highScore.ToString("#,##0");
        resultScoreText.text = score.ToString("#,##0");
        deleteCount = s.deleteCount;
        // GetCoin adds, so this relies on coin being zero beforehand, as at Start or after
        // Initialize.
        GetCoin(s.coin);
        turnCount = s.turnCount;
        levelUpCountDown = s.levelUpCountDown;
        level = s.level;
        SetLevel(true);
        normas = s.normas;
        RandomiseColor = s.RandomiseColor;

        //保存していたデータを表示する
        DispNorma();
        playTime = s.playTime;
        speedHitPoint = s.hitpoint;
        InitializeBoard();
        foreach (SaveNumber num in s.numbersInBoard)
        {
            if (num.Type == NumberController.NUMBER_TYPE.NUMBER)
                CreateNumber(num.number, GetSquare(num.X, num.Y), num.isTarget);
            else
                CreateObstacle(num.number, GetSquare(num.X, num.Y), num.Type, num.isTarget);
        }

        foreach (SaveNumberGroup group in s.numbersInReserveSc)
        {
            if (group.numbers.Length != 0)
            {
                CreateReserveNumberGroup(group, reserveSquare[group.X]);
            }
        }
    }
    /// <summary>
    /// backCount 0 restores the newest save.
    /// </summary>
    protected virtual void CreateAll(int backCount)
    {
        Save s = LoadData(backCount);
        SetAll(s);
    }
    public int GetTurnCount()
    {
        return turnCount;
    }
    public int GetSaveCount()
    {
        return saveCount;
    }
    #endregion
    #region Animation
    public void PlayRotateSe()
    {
        seC.PlayRotateSe();
    }
    #endregion
}
