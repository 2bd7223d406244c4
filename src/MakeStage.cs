/*
 * Generates stage definitions as C# source text and appends them to StageData.txt under the data
 * path, once, from Start. For each stage index, Difficulty sets the clear quotas and colors, the
 * turn limit, the star thresholds and how many of each special square to place. Make then places
 * those squares on a 5×5 grid through GetXY and the neighbour checks, writing one constructor line
 * per square. The squares list is state shared by Make and the check methods and is cleared after
 * each stage. When a constrained placement fails 100 times, the stage is regenerated with fresh
 * random values.
 */
using DG.Tweening;
using Firebase.Analytics;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MakeStage : MonoBehaviour
{
    /// <summary>
    /// Squares placed so far in the stage being built; GetXY and the check methods read it to avoid
    /// overlaps and conflicting neighbours.
    /// </summary>
    private List<DefaultSquare> squares = new List<DefaultSquare>();
    /// <summary>
    /// Counts of each special square type for the current stage, reset at the start of Difficulty
    /// and then derived from the stage index.
    /// </summary>
    private int ChangeCount;
    private int MoveCount;
    private int StoneCount;
    private int NotbreakStoneCount;
    private int FallCount;
    private int ExchangeCount;
    private int DynamiteCount;
    /// <summary>
    /// Color indices and delete counts for up to four clear quotas; the C and D counts stay 0 until
    /// the index reaches normaCStart and normaDStart.
    /// </summary>
    private int deleteNormaColorA;
    private int deleteNormaColorB = 1;
    private int deleteNormaColorC = 2;
    private int deleteNormaColorD = 3;
    private int deleteNormaCountA = 6;
    private int deleteNormaCountB = 6;
    private int deleteNormaCountC;
    private int deleteNormaCountD;
    private int turnLimit;

    /// <summary>
    /// Score thresholds for the three stars, filled by Difficulty.
    /// </summary>
    private int[] starPoints = new int[3];

    /// <summary>
    /// Carries over from stage to stage: each Difficulty call adds 0.02, caps it at 0.5 and resets
    /// it to 0.1 at normaCStart and normaDStart.
    /// </summary>
    float group3Rate = 0.1f;
    

    


    /// <summary>
    /// Upper limit for every quota count.
    /// </summary>
    int maxNorma = 20;
    /// <summary>
    /// Indices at which the third and fourth color quotas begin.
    /// </summary>
    int normaCStart = 17;
    int normaDStart = 60;

    void Start()
    {
        Make();
    }

    /// <summary>
    /// 10 points per leftover turn; a negative leftover gives a negative bonus.
    /// </summary>
    private int CalcBonus(int leftCount)
    {
        int scoreAdd = 10;

        return leftCount * scoreAdd;
    }

    /// <summary>
    /// Sets every per-stage field for index i, so it has to run before each stage is emitted,
    /// because Make reads those fields directly.
    /// </summary>
    private void Difficulty(int i)
    {
        ChangeCount = 0;
        MoveCount = 0;
        StoneCount = 0;
        NotbreakStoneCount = 0;
        FallCount = 0;
        ExchangeCount = 0;
        DynamiteCount = 0;
        // The quota grows by one every five indices: i=2 gives 6 and i=25 gives 11, and from i=70
        // the maxNorma cap holds it at 20.
        deleteNormaCountA = 6 + i / 5;
        // Draws two distinct ascending colors: A in 0–1 and B from A+1 to 2, since Range with ints
        // excludes its upper bound.
        if (i != 1)
        {
            deleteNormaCountB = 6 + i / 5;
            deleteNormaColorA = UnityEngine.Random.Range(0,2);
            deleteNormaColorB = UnityEngine.Random.Range(deleteNormaColorA+1, 3);
        }
        // Each added quota redraws all the colors so that A<B<C<D always holds.
        if (i >= normaCStart)
        {
            deleteNormaCountC = 6 + i / 5;
            deleteNormaColorA = UnityEngine.Random.Range(0,2);
            deleteNormaColorB = UnityEngine.Random.Range(deleteNormaColorA+1,3);
            deleteNormaColorC = UnityEngine.Random.Range(deleteNormaColorB+1,4);
        }
        if (i >= normaDStart)
        {
            deleteNormaCountD = 6 + i / 5;
            deleteNormaColorA = UnityEngine.Random.Range(0,2);
            deleteNormaColorB = UnityEngine.Random.Range(deleteNormaColorA+1,3);
            deleteNormaColorC = UnityEngine.Random.Range(deleteNormaColorB+1,4);
            deleteNormaColorD = UnityEngine.Random.Range(deleteNormaColorC+1,5);
        }
        // From index 100 every range shifts up by one, so D can reach 5.
        if (i >= 100)
        {
            deleteNormaColorA = UnityEngine.Random.Range(0,3);
            deleteNormaColorB = UnityEngine.Random.Range(deleteNormaColorA+1,4);
            deleteNormaColorC = UnityEngine.Random.Range(deleteNormaColorB+1,5);
            deleteNormaColorD = UnityEngine.Random.Range(deleteNormaColorC+1,6);
        }

        if (deleteNormaCountA > maxNorma) deleteNormaCountA = maxNorma;
        if (deleteNormaCountB > maxNorma) deleteNormaCountB = maxNorma;
        if (deleteNormaCountC > maxNorma) deleteNormaCountC = maxNorma;
        if (deleteNormaCountD > maxNorma) deleteNormaCountD = maxNorma;

        group3Rate += 0.02f;
        if (group3Rate > 0.5f) group3Rate = 0.5f;
        if (i == normaCStart || i == normaDStart) group3Rate = 0.1f;

        int stageNum = i;
        // For example, i=137 gives hundred=1, ten=13 and tenOne=3; ten is capped at 3 further
        // down.
        int hundred = stageNum / 100;
        int ten = stageNum / 10;
        int tenOne = (stageNum - hundred * 100) / 10;
        // Five turns per unit of quota A, reduced by i/1000 of itself and rounded up; i=20 gives
        // 10*5=50, then ceil(50*0.98)=49.
        turnLimit = deleteNormaCountA * 5;
        turnLimit = Mathf.CeilToInt(turnLimit * (1.0f - stageNum / 1000.0f));
        int maximumDiff = Mathf.CeilToInt(turnLimit * 4.0f / 5.0f);

        int scoreAdd = 10 + deleteNormaCountA / 10;

        // Each threshold is the bonus for some number of unused turns plus quota A times scoreAdd,
        // floored to a multiple of 10. At i=20 (quota 10, turnLimit 49, maximumDiff 40, scoreAdd
        // 11), the three thresholds come to 120, 160 and 200.
        starPoints[0] = Mathf.FloorToInt(CalcBonus(Mathf.FloorToInt(turnLimit - maximumDiff*1.2f)) + deleteNormaCountA * scoreAdd) / 10 * 10;
        starPoints[1] = Mathf.FloorToInt(CalcBonus(Mathf.FloorToInt(turnLimit - maximumDiff * 1.1f + maximumDiff * (stageNum / 10) * 0.003f)) + deleteNormaCountA * scoreAdd) / 10 * 10;
        starPoints[2] = Mathf.FloorToInt(CalcBonus(Mathf.FloorToInt(turnLimit - maximumDiff + maximumDiff * (stageNum / 10) * 0.005f)) + deleteNormaCountA * scoreAdd) / 10 * 10;

        if (ten >= 3) ten = 3;
        // stageNum becomes a position within the current band: minus the hundreds from 100 on,
        // otherwise counted from normaDStart or normaCStart as 1; i=137 gives 37, i=65 gives 6 and
        // i=20 gives 4.
        if (stageNum >= 100) stageNum -= hundred * 100;
        else if(i >= normaDStart) stageNum -= normaDStart - 1;
        else if(i >= normaCStart) stageNum -= normaCStart - 1;

        // From index 100 on, a stage starts with one stone, one non-breaking stone after the cap,
        // hundred move squares, and two squares shared among change, fall and exchange by two coin
        // flips.
        NotbreakStoneCount = hundred;

        MoveCount = hundred;
        if (hundred >= 1)
        {
            StoneCount = 1;
            int random1 = UnityEngine.Random.Range(0, 2);
            int random2 = UnityEngine.Random.Range(0, 2);
            ChangeCount = random1;
            FallCount = random2;
            ExchangeCount = 2 - random1 - random2;
        }

        // The first matching branch picks the extra squares. Below index 14, one square type is
        // introduced at a time; for example, i=5 gives MoveCount 2 and i=12 gives DynamiteCount 1.
        // Later bands add to the counts using tenOne, ten and hundred.
        if (hundred == 0 && ten < 1 && stageNum <= 3)
        {
            ChangeCount += stageNum;
        }        
        else if (hundred == 0 && ten < 1 && stageNum <= 6)
        {
            MoveCount += stageNum - 3;
        }
        else if (hundred == 0 && ten < 1 && stageNum <= 9)
        {
            FallCount += stageNum - 6;
        }
        else if (hundred == 0 && i < 14 && stageNum <= 11)
        {
            ExchangeCount += stageNum - 9;
        }
        else if (hundred == 0 && i < 14 && stageNum <= 13)
        {
            DynamiteCount += stageNum - 11;
        }
        else if(stageNum <= 20)
        {
            ChangeCount += tenOne;
            MoveCount += 1 + hundred;
        }
        else if (stageNum <= 25)
        {
            FallCount += tenOne;
            MoveCount += ten + hundred;
        }
        else if (stageNum <= 30)
        {
            ExchangeCount += 1;
            MoveCount += ten + hundred;
        }
        else if (stageNum <= 35)
        {
            ChangeCount += ten + 1;
            StoneCount += 1;
            MoveCount += ten + hundred;
        }
        else if (stageNum <= 40)
        {
            FallCount += ten + 1;
            StoneCount += 1;
            MoveCount += ten + hundred;
        }
        else if (stageNum <= 45)
        {
            ExchangeCount += 1;
            StoneCount += 1;
            MoveCount += ten + hundred;
        }
        else if(stageNum <= 50)
        {
            DynamiteCount += ten + 1;
            StoneCount += 1;
            MoveCount += ten + hundred;
        }
        else if(stageNum <= 70)
        {
            // Here change and fall each gain 0–2 at random, plus one exchange.
            MoveCount += ten + hundred;
            int random1 = UnityEngine.Random.Range(0, 3);
            int random2 = UnityEngine.Random.Range(0, 3);
            ChangeCount += random1;
            FallCount += random2;
            ExchangeCount += 1;
        }
        else if(stageNum <= 100)
        {
            MoveCount += ten + hundred;
            int random1 = UnityEngine.Random.Range(0, 3);
            int random2 = UnityEngine.Random.Range(0, 3);
            ChangeCount += random1;
            FallCount += random2;
            ExchangeCount += 1;
            StoneCount += 1;
            NotbreakStoneCount += 1;
        }

        // Caps are applied after all the branches; the exchange, move, stone and dynamite counts
        // are not capped here.
        if (ChangeCount > 2) ChangeCount = 2;
        if (FallCount>4) FallCount = 4;
        if(NotbreakStoneCount > 1) NotbreakStoneCount = 1;

        
    }

    private int GetNormalScore(int stageLevel)
    {
        return stageLevel * 10;
    }
    private void Make()
    {
        string stageData = string.Empty;
        int X = 0, Y = 0;
        int score = 0;
        bool retry = false;
        // Runs indices 2 to 299, labelled Stage 3 to Stage 300 in the text.
        for (int i = 2; i < 300; i++)
        {
            retry = false;
            Difficulty(i);
            score = GetNormalScore(deleteNormaCountA);
            stageData = "//Stage" + (i + 1).ToString() + "\n";
            // The emitted text is a constructor call with the turn limit, the three star
            // thresholds and then the square array.
            stageData += "new NormalMapStage(new Conditions(Conditions.CLEAR_TYPE.DELETE_COUNT, "+ turnLimit + ", new int[] { "+starPoints[0].ToString() + "," + starPoints[1] + "," + starPoints[2]+ " },\n";
            stageData += "    new DefaultSquare[] {\n";
            // Squares are placed in a fixed order (change, stone, non-breaking stone, exchange,
            // dynamite, fall, move), so each check sees only squares placed before it.
            if (ChangeCount > 0)
            {
                for (int change = 0; change < ChangeCount; change++)
                {
                    squares.Add(GetXY(ref X, ref Y, DefaultSquare.SQUARE_TYPE.RANDOM_CHANGE));
                    stageData += "        new DefaultSquare(" + X + ", " + Y + ", " + "DefaultSquare.SQUARE_TYPE.RANDOM_CHANGE" + ")," + "\n";
                }
            }
            if (StoneCount > 0)
            {
                for (int stone = 0; stone < StoneCount; stone++)
                {
                    // Stone and dynamite values are the quota A count plus 0–9.
                    int stoneCount = UnityEngine.Random.Range(0, 10);
                    stoneCount += deleteNormaCountA;
                    squares.Add(GetXY(ref X, ref Y, DefaultSquare.SQUARE_TYPE.STONE));
                    stageData += "        new DefaultSquare(" + X + ", " + Y + ", " + "DefaultSquare.SQUARE_TYPE.STONE"+ ","+stoneCount+ ")," + "\n";
                }
            }
            if (NotbreakStoneCount > 0)
            {
                for (int notbreakStone = 0; notbreakStone < NotbreakStoneCount; notbreakStone++)
                {
                    DefaultSquare square = null;
                    int tryCount = 0;

                    // Redraws the position until no neighbour pushes into it; after 100 failed
                    // draws the stage is marked for retry.
                    while (true)
                    {
                        square = GetXY(ref X, ref Y, DefaultSquare.SQUARE_TYPE.NOT_BREAK_STONE);
                        if (CheckAroundStone(X, Y)) { break; }
                        tryCount++;
                        if (tryCount >= 100)
                        {
                            retry = true;
                            break;
                        }
                    }

                    // This continue skips only the current square; because retry stays set, the
                    // whole stage is discarded after the loops.
                    if (retry) continue;

                    squares.Add(square);
                    stageData += "        new DefaultSquare(" + X + ", " + Y + ", " + "DefaultSquare.SQUARE_TYPE.NOT_BREAK_STONE"+",99" + ")," + "\n";
                }
            }

            if (ExchangeCount > 0)
            {
                for (int exchange = 0; exchange < ExchangeCount; exchange++)
                {
                    DefaultSquare square = null;
                    int tryCount = 0;
                    while (true)
                    {
                        square = GetXY(ref X, ref Y, DefaultSquare.SQUARE_TYPE.EXCHANGE);
                        if (CheckAroundExchange(X, Y)) { break; }
                        tryCount++;
                        if (tryCount >= 100)
                        {
                            retry = true;
                            break;
                        }
                    }

                    if (retry) continue;

                    squares.Add(square);
                    stageData += "        new DefaultSquare(" + X + ", " + Y + ", " + "DefaultSquare.SQUARE_TYPE.EXCHANGE" + ")," + "\n";
                }
            }

            if (DynamiteCount > 0)
            {
                for (int dynamite = 0; dynamite < DynamiteCount; dynamite++)
                {
                    int dyCount = UnityEngine.Random.Range(0, 10);
                    dyCount += deleteNormaCountA;
                    squares.Add(GetXY(ref X, ref Y, DefaultSquare.SQUARE_TYPE.DYNAMITE));
                    stageData += "        new DefaultSquare(" + X + ", " + Y + ", " + "DefaultSquare.SQUARE_TYPE.DYNAMITE" + ","+dyCount+")," + "\n";
                }
            }

            if (FallCount > 0)
            {
                for (int fall = 0; fall < FallCount; fall++)
                {
                    DefaultSquare square = null;
                    int tryCount = 0;
                    while (true)
                    {
                        square = GetXY(ref X, ref Y, DefaultSquare.SQUARE_TYPE.FALL);
                        // Falls are checked in direction 1 (−Y): the cell below must not hold an
                        // exchange, a non-breaking stone or a move square pointing back up (value
                        // 0).
                        if (CheckDirect(X, Y, 1, i + 1)) { break; }
                        tryCount++;
                        if (tryCount >= 100)
                        {
                            retry = true;
                            break;
                        }
                    }

                    if (retry) continue;

                    squares.Add(square);
                    stageData += "        new DefaultSquare(" + X + ", " + Y + ", " + "DefaultSquare.SQUARE_TYPE.FALL" + ")," + "\n";
                }
            }

            if (MoveCount > 0)
            {
                for (int moved = 0; moved < MoveCount; moved++)
                {
                    DefaultSquare square = GetXY(ref X, ref Y, DefaultSquare.SQUARE_TYPE.MOVE);
                    int direct = 0;
                    int tryCount = 0;
                    while (true)
                    {
                        // Directions follow CheckDirect: 0 is +Y, 1 is −Y, 2 is −X and 3 is +X. A
                        // direction that points off the 5×5 grid is flipped to the opposite one.
                        direct = UnityEngine.Random.Range(0, 4);
                        if (direct == 0 && Y == 4) direct = 1;
                        else if (direct == 1 && Y == 0) { direct = 0; }
                        else if (direct == 2 && X == 0) direct = 3;
                        else if (direct == 3 && X == 4) { direct = 2;  }
                        if (CheckDirect(X, Y, direct, i+1))
                        {
                            break;
                        }
                        tryCount++;
                        if (tryCount >= 100)
                        {
                            retry = true;
                            break;
                        }
                    }

                    if (retry) continue;

                    // The direction is kept in value so that later move squares' CheckDirect calls
                    // can see where this one points.
                    square.value = direct;
                    squares.Add(square);
                    stageData += "        new DefaultSquare(" + X + ", " + Y + ", " + "DefaultSquare.SQUARE_TYPE.MOVE" + ","+ direct + ")," + "\n";
                }
            }


            // Closes the array, then appends the four color/count quota pairs and group3Rate;
            // InvariantCulture keeps a '.' as the decimal point in the written float literal.
            stageData += "},"+ deleteNormaColorA+","+deleteNormaCountA+"," + deleteNormaColorB + "," + deleteNormaCountB+","+ deleteNormaColorC + "," + deleteNormaCountC +","+deleteNormaColorD+","+deleteNormaCountD+","+ group3Rate.ToString(System.Globalization.CultureInfo.InvariantCulture) +
               "f)),\n";
            // Cleared before the retry check, so a regenerated stage starts from an empty grid.
            squares.Clear();
            if(retry)
            {
                // The decrement cancels the loop's increment, so the same index runs again;
                // Difficulty redraws its random values, but group3Rate still advances by another
                // 0.02.
                i--;
                continue;
            }
            textSave(stageData);

        }

    }
    
    /// <summary>
    /// Rejects a cell when a neighbouring move square points into it (the right neighbour with
    /// value 2, the left with 3, the one above with 1, the one below with 0) or when the cell above
    /// holds a fall square.
    /// </summary>
    private bool CheckAroundExchange(int X, int Y)
    {

        DefaultSquare checkSquare = null;

        checkSquare = squares.Find(c => c.X == X + 1 && c.Y == Y);
        if (checkSquare != null && checkSquare.type == DefaultSquare.SQUARE_TYPE.MOVE && checkSquare.value == 2)
        {
            return false;
        }

        checkSquare = squares.Find(c => c.X == X - 1 && c.Y == Y);
        if (checkSquare != null && checkSquare.type == DefaultSquare.SQUARE_TYPE.MOVE && checkSquare.value == 3)
        {
            return false;
        }

        checkSquare = squares.Find(c => c.X == X && c.Y == Y + 1);
        if (checkSquare != null)
        {
            if (checkSquare.type == DefaultSquare.SQUARE_TYPE.MOVE && checkSquare.value == 1
                || checkSquare.type == DefaultSquare.SQUARE_TYPE.FALL)
            {
                return false;
            }
        }

        checkSquare = squares.Find(c => c.X == X && c.Y == Y - 1);
        if (checkSquare != null && checkSquare.type == DefaultSquare.SQUARE_TYPE.MOVE && checkSquare.value == 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Same neighbour test as CheckAroundExchange, applied to non-breaking stones.
    /// </summary>
    private bool CheckAroundStone(int X, int Y)
    {

        DefaultSquare checkSquare = null;

        checkSquare = squares.Find(c => c.X == X + 1 && c.Y == Y);
        if (checkSquare != null && checkSquare.type == DefaultSquare.SQUARE_TYPE.MOVE && checkSquare.value == 2)
        {
            return false;
        }

        checkSquare = squares.Find(c => c.X == X - 1 && c.Y == Y);
        if (checkSquare != null && checkSquare.type == DefaultSquare.SQUARE_TYPE.MOVE && checkSquare.value == 3)
        {
            return false;
        }

        checkSquare = squares.Find(c => c.X == X && c.Y == Y + 1);
        if (checkSquare != null)
        {
            if (checkSquare.type == DefaultSquare.SQUARE_TYPE.MOVE && checkSquare.value == 1
                || checkSquare.type == DefaultSquare.SQUARE_TYPE.FALL)
            {
                return false;
            }
        }

        checkSquare = squares.Find(c => c.X == X && c.Y == Y - 1);
        if (checkSquare != null && checkSquare.type == DefaultSquare.SQUARE_TYPE.MOVE && checkSquare.value == 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Checks only the neighbour in direction direct. It fails on an exchange, a non-breaking
    /// stone, or a move square pointing back (backDirect), and, for direction 0, also on a fall
    /// square. An empty or off-grid neighbour passes.
    /// </summary>
    private bool CheckDirect(int X, int Y, int direct, int i)
    {


        int tempX = 0, tempY = 0;
        int backDirect = 0;
        if (direct == 0) { tempY = 1; backDirect = 1; }
        else if (direct == 1) { tempY = -1; backDirect = 0; }
        else if (direct == 2) { tempX = -1; backDirect = 3; }
        else if (direct == 3) { tempX = 1; backDirect = 2; }

        DefaultSquare checkSqu = null;

        checkSqu = squares.Find(c => c.X == X + tempX && c.Y == Y + tempY);

        if (checkSqu != null)
        {

            if (direct == 0 && checkSqu.type == DefaultSquare.SQUARE_TYPE.FALL)
            {
                return false;
            }
            else if (checkSqu.type == DefaultSquare.SQUARE_TYPE.EXCHANGE)
            {
                return false;
            }
            else if ((checkSqu.type == DefaultSquare.SQUARE_TYPE.MOVE && checkSqu.value == backDirect) || checkSqu.type == DefaultSquare.SQUARE_TYPE.NOT_BREAK_STONE)
            {

                return false;
            }

        }
        return true;
    }

    /// <summary>
    /// Draws random cells in 0–4 until one is free. A fall square also needs a column with no other
    /// fall and Y of 2 or more. X and Y go back through ref so that Make can write the coordinates.
    /// The caller, not this method, adds the square to squares.
    /// </summary>
    private DefaultSquare GetXY(ref int X, ref int Y, DefaultSquare.SQUARE_TYPE type)
    {
        DefaultSquare returnSquare = null;
        int randomU = 5;

        bool arrayCheck = false;

        X = UnityEngine.Random.Range(0, randomU);
        Y = UnityEngine.Random.Range(0, randomU);
        do
        {
            arrayCheck = true;
            foreach(DefaultSquare square in squares)
            {
                if(square.X == X && square.Y == Y)
                {
                    arrayCheck = false;
                    break;
                }
                else if(type == DefaultSquare.SQUARE_TYPE.FALL && square.type == DefaultSquare.SQUARE_TYPE.FALL &&
                    X == square.X )
                {
                    arrayCheck = false;
                    break;
                }
            }
            
            if (type == DefaultSquare.SQUARE_TYPE.FALL && Y <= 1) arrayCheck = false;
            if (arrayCheck)
            {
                returnSquare = new DefaultSquare(X, Y, type);
                break;
            }
            X = UnityEngine.Random.Range(0, randomU);
            Y = UnityEngine.Random.Range(0, randomU);
            
        } while (arrayCheck == false);
        return returnSquare;
    }


    public void textSave(string txt)
    {
        // The true argument opens the file in append mode, so each run adds to whatever
        // StageData.txt already holds.
        var output = new System.IO.StreamWriter(Application.dataPath + "/StageData.txt", true);
        output.WriteLine(txt);
        output.Flush();
        output.Close();
    }
    
}
