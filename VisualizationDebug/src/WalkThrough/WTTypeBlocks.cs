namespace VisualizationDebug.WalkThrough
{
    /// <summary>Типы блоков</summary>
    internal enum WTTypeBlocks
    {
        /// <summary>
        /// -1 marks a block to remove; the other numbers are block type codes, so existing values
        /// should not be renumbered.
        /// </summary>
        Delete = -1
        /// <summary>0-Стартовая плитка</summary>
        , Start = 0

        /// <summary>1-Финишная плитка</summary>
        , Finish = 1

        /// <summary>2-Стены передвигающеися</summary>
        , Moved = 2

        /// <summary>3-переключалки</summary>
        , Half1 = 3

        /// <summary>4-пули в корабль</summary>
        , Bullet = 4

        /// <summary>5-где одни, там рядом и другие</summary>
        , Enemy = 5
        , Wall = 6
        , Half2 = 7
        , Switcher = 8

        /// <summary>9 - переключалка-стена</summary>
        , SwitcherWall = 9

        /// <summary>10-Запаска</summary>
        , Spare = 10

        /// <summary>11-Декоративные здания или ещё что</summary>
        , Decorative = 11
        , Flash = 12

        /// <summary>13-Чекпойнт, место, куда корабль будет возвращаться при столкновении с препядствием</summary>
        , CheckPoint = 13

        /// <summary>14-Ящик толкаемый корабликом</summary>
        , PushBlock = 14
        , Teleport = 15

        ///<summary>16-переключатель, открывающие другие блоки</summary>
        , WTBlock = 16
    }
}
