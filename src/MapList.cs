/// <summary>
/// マップとステージの一覧。ステージはMakeStageが出力する形式で記述する。
/// </summary>
public class MapList
{
    /// <summary>
    /// One map, "Normal", whose stages open stageMain, the scene the host builds around a
    /// StageGameMaster. The six stages bring in one kind of special square at a time. Stones and an
    /// unbreakable stone come first, then random change, move, fall, exchange and dynamite, the
    /// same order as the gimmick tutorial's sprites. The unbreakable stone carries 99, which the
    /// host's board print shows as X. Stages 3 and 6 pass one more argument after their Conditions.
    /// </summary>
    public Map[] maps = {
        new Map("Normal", "stageMain", "ノーマル", "Normal", new Stage[] {
//Stage1
new NormalMapStage(new Conditions(Conditions.CLEAR_TYPE.STONE_BREAK, 30, new int[] { 70,90,120 },
    new DefaultSquare[] {
        new DefaultSquare(1, 3, DefaultSquare.SQUARE_TYPE.STONE,8,true),
        new DefaultSquare(3, 1, DefaultSquare.SQUARE_TYPE.STONE,12,true),
        new DefaultSquare(2, 2, DefaultSquare.SQUARE_TYPE.NOT_BREAK_STONE,99),
},0,0,1,0,2,0,3,0,0.1f)),
//Stage2
new NormalMapStage(new Conditions(Conditions.CLEAR_TYPE.DELETE_COUNT, 30, new int[] { 70,90,120 },
    new DefaultSquare[] {
        new DefaultSquare(1, 3, DefaultSquare.SQUARE_TYPE.RANDOM_CHANGE),
        new DefaultSquare(3, 1, DefaultSquare.SQUARE_TYPE.RANDOM_CHANGE),
},0,6,1,6,2,0,3,0,0.12f)),
//Stage3
new NormalMapStage(new Conditions(Conditions.CLEAR_TYPE.DELETE_COUNT, 30, new int[] { 70,90,120 },
    new DefaultSquare[] {
        new DefaultSquare(1, 1, DefaultSquare.SQUARE_TYPE.MOVE,0),
        new DefaultSquare(3, 3, DefaultSquare.SQUARE_TYPE.MOVE,2),
},1,6,2,6,2,0,3,0,0.14f), 1),
//Stage4
new NormalMapStage(new Conditions(Conditions.CLEAR_TYPE.DELETE_COUNT, 30, new int[] { 70,90,120 },
    new DefaultSquare[] {
        new DefaultSquare(1, 4, DefaultSquare.SQUARE_TYPE.FALL),
        new DefaultSquare(3, 4, DefaultSquare.SQUARE_TYPE.FALL),
},0,7,2,7,2,0,3,0,0.16f)),
//Stage5
new NormalMapStage(new Conditions(Conditions.CLEAR_TYPE.DELETE_COUNT, 35, new int[] { 80,100,140 },
    new DefaultSquare[] {
        new DefaultSquare(2, 1, DefaultSquare.SQUARE_TYPE.EXCHANGE),
        new DefaultSquare(2, 3, DefaultSquare.SQUARE_TYPE.EXCHANGE),
},0,7,1,7,2,0,3,0,0.18f)),
//Stage6
new NormalMapStage(new Conditions(Conditions.CLEAR_TYPE.DELETE_COUNT, 35, new int[] { 80,100,140 },
    new DefaultSquare[] {
        new DefaultSquare(2, 2, DefaultSquare.SQUARE_TYPE.DYNAMITE,9),
},1,7,2,7,2,0,3,0,0.2f), 2),
        }),
    };
}
