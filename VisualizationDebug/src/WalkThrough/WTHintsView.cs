/*
 * Shows the player's score and upgrade progress. Four controller handlers each store one integer
 * from IntegerEventArgs, and every frame DrawObject prints the stored values in a column starting
 * at x 700. Values keep their last state between events, and all start at zero.
 */
using System;
using System.Drawing;
using Base;
using Base.Controller;
using Base.Controller.Events;
using Base.View;

namespace VisualizationDebug.WalkThrough
{
    /// <summary>
    /// Menu hints: the score and the upgrades that can be bought, sent by the menu module as
    /// "WTHintsScore", "WTHintsUpsToBuy", "WTHintsUpsAll" and "WTHintsBuyed".
    /// </summary>
    class WTHintsView : TViewObject
    {
        int score;
        int upsToBuy;
        int upsAll;
        int buyed;

        public WTHintsView(TController controller) : base(controller)
        {
            controller.AddEventHandler("WTHintsScore", (o, e) => score = ((IntegerEventArgs)e).i);
            controller.AddEventHandler("WTHintsUpsToBuy", (o, e) => upsToBuy = ((IntegerEventArgs)e).i);
            controller.AddEventHandler("WTHintsUpsAll", (o, e) => upsAll = ((IntegerEventArgs)e).i);
            controller.AddEventHandler("WTHintsBuyed", (o, e) => buyed = ((IntegerEventArgs)e).i);
        }

        protected override void DrawObject(TVisualizationProvider visualizationProvider, TView view)
        {
            visualizationProvider.SetColor(Color.White);
            visualizationProvider.Print(700, 200, "Очки: " + score);
            visualizationProvider.Print(700, 220, "Куплено улучшений: " + buyed + " из " + upsAll);
            // Zero or a negative count hides this line, so before any event only the score line
            // and a "0 из 0" line appear.
            if (upsToBuy > 0)
            {
                visualizationProvider.SetColor(Color.Yellow);
                visualizationProvider.Print(700, 240, "Можно купить улучшений: " + upsToBuy);
            }
        }
    }
}
