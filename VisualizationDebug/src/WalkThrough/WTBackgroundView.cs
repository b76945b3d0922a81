/*
 * Tints the background as feedback for game events, then fades it back to black. The constructor
 * subscribes six controller events, and each handler sets a fixed RGB flash colour, with the most
 * recent event winning. Each DrawObject lowers every channel by 2, stopping at 0, and applies the
 * colour. ClearLinks unsubscribes the same six handlers and drops the controller.
 */
using Base;
using Base.Controller;
using Base.View;
using System;

namespace VisualizationDebug.WalkThrough
{
    internal class WTBackgroundView : TViewObject
    {
        private TController _controller;

        public WTBackgroundView(TController controller) : base(controller)
        {
            _controller = controller;
            _controller.AddEventHandler("WTLevelFinishRestart", LevelFinishRestart);
            _controller.AddEventHandler("WTShipCollision", WallCollisionEH);
            _controller.AddEventHandler("WTShipCollisionBullet", ShipCollisionBulletEH);
            _controller.AddEventHandler("WTSpareGet", WTSpareGetEH);
            _controller.AddEventHandler("WTSecretDone", WTSecretDoneEH);
            _controller.AddEventHandler("WTEnemyRocketBoom", WTEnemyRocketBoomEH);
        }

        /// <summary>
        /// Starts as white, so the view opens with a white flash that fades to black in 128 frames.
        /// </summary>
        private int bR = 255;
        private int bG = 255;
        private int bB = 255;

        public override void ClearLinks()
        {
            _controller.RemoveEventHandler("WTLevelFinishRestart", LevelFinishRestart);
            _controller.RemoveEventHandler("WTShipCollision", WallCollisionEH);
            _controller.RemoveEventHandler("WTShipCollisionBullet", ShipCollisionBulletEH);
            _controller.RemoveEventHandler("WTSpareGet", WTSpareGetEH);
            _controller.RemoveEventHandler("WTSecretDone", WTSecretDoneEH);
            _controller.RemoveEventHandler("WTEnemyRocketBoom", WTEnemyRocketBoomEH);
            _controller = null;
        }

        private void WTEnemyRocketBoomEH(object sender, EventArgs e)
        {
            bR = 150;
            bG = 40;
            bB = 40;
        }

        private void WTSecretDoneEH(object sender, EventArgs e)
        {
            bR = 50;
            bG = 120;
            bB = 50;
        }

        private void WTSpareGetEH(object sender, EventArgs e)
        {
            // For example, (55,150,55) loses its red after 28 frames and its green after 75,
            // leaving pure green briefly before black.
            bR = 55;
            bG = 150;
            bB = 55;
        }

        private void ShipCollisionBulletEH(object sender, EventArgs e)
        {
            bR = 155;
            bG = 65;
            bB = 65;
        }

        private void WallCollisionEH(object sender, EventArgs e)
        {
            bR = 45;
            bG = 5;
            bB = 5;
        }

        private void LevelFinishRestart(object sender, EventArgs e)
        {
            bR = 155;
            bG = 155;
            bB = 155;
        }



        protected override void DrawObject(TVisualizationProvider visualizationProvider, TView view)
        {
            bR = DecreaseClamped(bR, 0);
            bG = DecreaseClamped(bG, 0);
            bB = DecreaseClamped(bB, 0);

            visualizationProvider.SetBackgroundColor(bR, bG, bB, 255);
        }

        /// <summary>
        /// Subtracts 2 and clamps at the limit; for example, 1 becomes -1 and then the limit 0.
        /// </summary>
        private int DecreaseClamped(int value, int limit)
        {
            value -= 2;
            if (value < limit)
            {
                value = limit;
            }
            return value;
        }
    }
}
