/*
 * Draws the pause overlay and runs its three buttons on the layer named WTPauseLayer. The
 * constructor builds the buttons and hooks the pause events. Init hands the buttons to the view
 * through the controller. The pause handlers then show or hide this object and the layer together.
 * ClearLinks undoes all of it and drops the controller, so no handler or Init may run after it.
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
    /// Pause screen on "WTPauseLayer": "WTPause" shows it and the layer. Its buttons continue
    /// ("WTUnPause"), restart ("WTLevelFinishDefeat", which restarts the level) and leave the
    /// level ("WTLevelFinishExit"); a restart also unpauses.
    /// </summary>
    class WTPauseView : TViewObject
    {
        private TController _controller;
        /// <summary>
        /// These arrays and the two in the constructor are matched by index: button i sends
        /// events[i] and shows captions[i] and hints[i].
        /// </summary>
        private readonly TButtonLineView[] buttons = new TButtonLineView[3];
        private readonly string[] captions = { "Продолжить", "Заново", "Выход в меню" };

        public WTPauseView(TController controller) : base(controller)
        {
            _controller = controller;
            string[] events = { "WTUnPause", "WTLevelFinishDefeat", "WTLevelFinishExit" };
            string[] hints = { "Вернуться в игру", "Начать уровень сначала", "Покинуть уровень" };
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i] = new TButtonLineView(_controller);
                buttons[i].Show();
                // Buttons stack downward every 70 pixels from y 300. With a height of 50 this
                // leaves 20-pixel gaps, giving tops at 300, 370 and 440.
                buttons[i].SetCoordinates(400, 300 + i * 70);
                buttons[i].SetSize(250, 50);
                buttons[i].Init(events[i], captions[i], hints[i]);
            }
            _controller.AddEventHandler("WTPause", WTPaused);
            _controller.AddEventHandler("WTUnPause", WTUnPaused);
            _controller.AddEventHandler("WTLevelFinishDefeat", LevelFinishDefeat);
        }

        /// <summary>
        /// The buttons go on the layer after this view, so they are drawn over its background.
        /// </summary>
        public override void Init(TVisualizationProvider visualizationProvider)
        {
            foreach (TButtonLineView button in buttons)
            {
                _controller.StartEvent("ViewAddObject", this, ViewObjectEventArgs.vObj("WTPauseLayer", button));
            }
        }

        public override void ClearLinks()
        {
            // Hides the view and layer first. It then takes each button off the layer and clears
            // the button's own links before removing this view's handlers.
            Hide();
            _controller.StartEvent("ViewHideLayer", this, MessageEventArgs.Msg("WTPauseLayer"));
            foreach (TButtonLineView button in buttons)
            {
                _controller.StartEvent("ViewDelObject", this, ViewObjectEventArgs.vObj("WTPauseLayer", button));
                button.ClearLinks();
            }
            _controller.RemoveEventHandler("WTPause", WTPaused);
            _controller.RemoveEventHandler("WTUnPause", WTUnPaused);
            _controller.RemoveEventHandler("WTLevelFinishDefeat", LevelFinishDefeat);
            _controller = null;
        }

        private void WTPaused(object sender, EventArgs e)
        {
            Show();
            _controller.StartEvent("ViewShowLayer", this, MessageEventArgs.Msg("WTPauseLayer"));
        }

        private void WTUnPaused(object sender, EventArgs e)
        {
            Hide();
            _controller.StartEvent("ViewHideLayer", this, MessageEventArgs.Msg("WTPauseLayer"));
        }

        /// <summary>
        /// The paused models have taken their loop handlers off, so the restarted level needs
        /// them back.
        /// </summary>
        private void LevelFinishDefeat(object sender, EventArgs e)
        {
            // A restart made while this view can draw also sends WTUnPause, whose handler here
            // hides the view and the layer again.
            if (CanDraw) _controller.StartEvent("WTUnPause", this, EventArgs.Empty);
        }

        protected override void DrawObject(TVisualizationProvider visualizationProvider, TView view)
        {
            // The background position is half the canvas width and height, for example 400,300 on
            // an 800 by 600 canvas.
            visualizationProvider.DrawTexture(visualizationProvider.CanvasWidth / 2, visualizationProvider.CanvasHeight / 2, "WTBGPause");
            visualizationProvider.SetColor(Color.White);
            visualizationProvider.Print(450, 230, "ПАУЗА");
            for (int i = 0; i < buttons.Length; i++)
            {
                // Captions are inset 10 pixels from each button's coordinates, so the second
                // button at 400,370 gets its text at 410,380.
                visualizationProvider.Print(buttons[i].X + 10, buttons[i].Y + 10, captions[i]);
            }
        }
    }
}
