/*
 * Shows the score screen after a level victory. The constructor subscribes to WTLevelFinishScore
 * and WTLevelFinished, builds an OK button, adds itself and the button to WTScoreLayer and shows
 * that layer. ScoreView stores the received breakdown in ea, which DrawObject reads on every frame
 * to print the results under an animated fire texture. WTLevelFinished leads to ClearLinks, which
 * hides the layer, removes both objects and unsubscribes.
 */
using System;
using System.Drawing;
using Base;
using Base.Controller;
using Base.Controller.Events;
using Base.View;

namespace VisualizationDebug.WalkThrough
{
    class WTVictoryView : TViewObject
    {
        private TController _controller;
        private TButtonLineView btnOk;
        /// <summary>
        /// Animation counters: frameCounter counts frames and fireFrame selects the fire texture from
        /// 1 to 8.
        /// </summary>
        private int frameCounter = 0;
        private int fireFrame = 1;

        public WTVictoryView(TController controller)
            : base(controller)
        {
            _controller = controller;
            _controller.AddEventHandler("WTLevelFinishScore", ScoreViewEH);
            _controller.AddEventHandler("WTLevelFinished", LevelFinished);

            btnOk = new TButtonLineView(_controller);
            btnOk.Show();
            btnOk.SetCoordinates(750, 620, 0);
            btnOk.SetSize(120, 40);
            // The button is given the WTLevelFinished event name, the same event that makes this
            // view tear itself down.
            btnOk.Init("WTLevelFinished", "ОК", "Дальше");

            _controller.StartEvent("ViewAddObject", this,
                ViewObjectEventArgs.vObj("WTScoreLayer", this));
            _controller.StartEvent("ViewAddObject", this,
                ViewObjectEventArgs.vObj("WTScoreLayer", btnOk));

            _controller.StartEvent("ViewShowLayer", this,
                MessageEventArgs.Msg("WTScoreLayer"));

            Show();
        }

        public override void ClearLinks()
        {
            // Teardown hides the view and its layer first, then removes the view and the button
            // from WTScoreLayer.
            ea = null;
            Hide();

            _controller.StartEvent("ViewHideLayer", this,
                MessageEventArgs.Msg("WTScoreLayer"));
            _controller.StartEvent("ViewDelObject", this,
                ViewObjectEventArgs.vObj("WTScoreLayer", this));
            _controller.StartEvent("ViewDelObject", this,
                ViewObjectEventArgs.vObj("WTScoreLayer", btnOk));

            btnOk.ClearLinks();
            btnOk = null;

            _controller.RemoveEventHandler("WTLevelFinishScore", ScoreViewEH);
            _controller.RemoveEventHandler("WTLevelFinished", LevelFinished);
            _controller.StartEvent("ViewDelObject", this,
                ViewObjectEventArgs.vObj("WTScoreLayer", this));
            // With the controller reference dropped and the handlers removed, this instance cannot
            // be shown again; WTModuleGame creates a new one on each victory.
            _controller = null;
        }

        private void LevelFinished(object sender, EventArgs e)
        {
            ClearLinks();
        }

        private void ScoreViewEH(object sender, EventArgs e)
        {
            ScoreView(sender, e as WTVictoryViewEventArgs);
        }

        private void ScoreView(object sender, WTVictoryViewEventArgs eventArgs)
        {
            // Until this arrives, DrawObject draws the default instance from the field
            // initializer.
            ea = eventArgs;
        }

        private WTVictoryViewEventArgs ea = new WTVictoryViewEventArgs();

        protected override void DrawObject(TVisualizationProvider visualizationProvider, Base.View.TView view)
        {
            // The counter advances the fire frame on every sixth call, when it goes past 5 and
            // resets to 0. fireFrame cycles from WTFire1 to WTFire8 and then wraps back to 1.
            frameCounter++;
            if (frameCounter > 5)
            {
                frameCounter = 0;
                fireFrame++;
                if (fireFrame > 8) fireFrame = 1;
            }
            visualizationProvider.DrawTexture(150, 450, "WTFire" + fireFrame);

            visualizationProvider.SetColor(Color.White);
            visualizationProvider.DrawTexture(visualizationProvider.CanvasWidth / 2, visualizationProvider.CanvasHeight / 2,
                "WTBGVictory");
            // ea.LevelNum indexes WTModule.Maps to get the map name.
            visualizationProvider.Print(250, 150, "ПОБЕДА!   " + WTModule.Maps[ea.LevelNum].MapName);

            visualizationProvider.SetColor(Color.Silver);
            visualizationProvider.Print(250, 170, "Время прохождения уровня " + ea.Time);
            // When the level has no secrets, a fixed message replaces the found-of-total line.
            if (ea.SecretsAll > 0)
                visualizationProvider.Print(250, 190, "Секреты " + ea.SecretsFounded + " из " + ea.SecretsAll);
            else visualizationProvider.Print(250, 190, "Секретов на этом уровне нету");
            visualizationProvider.Print(250, 210, "Запчасти " + ea.SparesGet + " из " + ea.SparesAll);

            // Rows sit at fixed y positions 20 pixels apart, so a skipped optional row leaves a
            // gap rather than shifting the rows below it.
            if (ea.CountShots > 0)
                visualizationProvider.Print(250, 230, "Выстрелов сделано " + ea.CountShots);
            if (ea.CountWallCrashes > 0)
                visualizationProvider.Print(250, 250, "Столкновений со стенами " + ea.CountWallCrashes);

            visualizationProvider.Print(250, 270, "Добавка за прохождение уровня " + ea.LevelScore);

            if (ea.PatronScore > 0)
                visualizationProvider.Print(250, 290, "Заработано меценатских очков " + ea.PatronScore);

            // A null message prints as an empty string.
            visualizationProvider.Print(250, 310, ea.LevelTimeScoreMsg ?? "");
            visualizationProvider.Print(250, 330, "Награда за прохождение по времени " + ea.LevelTimeScore);

            
            visualizationProvider.SetColor(Color.Snow);
            visualizationProvider.Print(250, 370, "Общая сумма полученных очков за прохождение уровня " + ea.TotalScore);


            // Set by WTModuleGame only when every map has a recorded best time.
            if (ea.FullEnding)
            {
                visualizationProvider.SetColor(Color.Green);
                visualizationProvider.Print(500, 430, "ПОЗДРАВЛЯЕМ ! ");
                visualizationProvider.Print(500, 450, "Вы прошли игру ");
                visualizationProvider.SetColor(Color.Red);
                visualizationProvider.Print(500, 470, "  полностью ");
            }
        }
    }
}
