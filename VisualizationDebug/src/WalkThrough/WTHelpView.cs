/*
 * Shows a static help screen that closes on any input. The constructor subscribes to Keyboard and
 * WTHelpViewEnd. Any keyboard event clears the keyboard and queues a WTHelpViewEnd event through
 * the controller's operative store; when that event arrives, HelpEnd removes both handlers and
 * drops the controller. DrawObject prints a fixed column of text that pairs tile icons from the
 * WTTexture sheet with captions.
 */
using System;
using System.Drawing;
using Base;
using Base.Controller;
using Base.Controller.Events;
using Base.View;

namespace VisualizationDebug.WalkThrough
{
    class WTHelpView : TViewObject
    {
        TController _controller;

        public WTHelpView(TController controller) : base(controller)
        {
            _controller = controller;
            _controller.AddEventHandler("Keyboard", OnKeyboard);
            _controller.AddEventHandler("WTHelpViewEnd", HelpEnd);
        }

        public void HelpEnd(object sender, EventArgs eventArgs)
        {
            // After both unsubscriptions the view no longer reacts to input and holds no
            // controller reference.
            _controller.RemoveEventHandler("WTHelpViewEnd", HelpEnd);
            _controller.RemoveEventHandler("Keyboard", OnKeyboard);
            _controller = null;
        }

        void OnKeyboard(object o, EventArgs args) { keyboard(o, args as InputEventArgs); }
        /// <summary>
        /// No key is checked, so any keyboard event, including a mouse button, dismisses the
        /// screen.
        /// </summary>
        void keyboard(object sender, InputEventArgs inp)
        {
            _controller.KeyboardClear();
            // The end event is queued through the operative store instead of StartEvent; HelpEnd,
            // which does the unsubscribing, runs only when that stored WTHelpViewEnd is delivered.
            _controller.AddToOperativeStore(this, StoredEventEventArgs.Stored("WTHelpViewEnd", this, EventArgs.Empty));
        }

        int height = 0;
        int width = 0;
        /// <summary>
        /// Caches the canvas size from the provider.
        /// </summary>
        public override void Init(TVisualizationProvider visualizationProvider)
        {
            height = visualizationProvider.CanvasHeight;
            width = visualizationProvider.CanvasWidth;
        }

        protected override void DrawObject(TVisualizationProvider visualizationProvider, TView view)
        {
            visualizationProvider.SetColor(Color.Silver);
            // The layout is absolute. Text starts at y = 50 and each row moves down 20 pixels,
            // with gaps of 30 or 40 between sections.
            int y = 30;
            y += 20;
            visualizationProvider.Print(20, y, " ПОМОЩЬ ПО ИГРЕ");
            y += 40; visualizationProvider.Print(20, y, " На каждом уровне надо добраться до финишного блока");
            y += 20; visualizationProvider.Print(20, y, " Цель игры - пройти все уровни");
            
            // Each legend row draws a 16x16 cell from the WTTexture sheet, chosen by the last
            // argument, at x = 28 and 12 pixels below the row's y, then prints its caption from x
            // = 40.
            y += 20; visualizationProvider.DrawTexturePart(28, y + 12, "WTTexture", 16, 16, 0); visualizationProvider.Print(40, y, " Стартовый блок, с него начинается уровень");
            y += 20; visualizationProvider.DrawTexturePart(28, y + 12, "WTTexture", 16, 16, 1); visualizationProvider.Print(40, y, " Финишный блок, до него надо добраться что бы завершить прохождение уровня");
            y += 20; visualizationProvider.DrawTexturePart(28, y + 12, "WTTexture", 16, 16, 6); visualizationProvider.Print(40, y, " Стена, с ними опасно сталкиваться");
            y += 20; visualizationProvider.Print(20, y, " Некоторые стены являются секретными, сквозь них можно пройти");
            y += 20; visualizationProvider.DrawTexturePart(28, y + 12, "WTTexture", 16, 16, 2); visualizationProvider.Print(40, y, " Подвижный блок");
            y += 20; visualizationProvider.DrawTexturePart(28, y + 12, "WTTexture", 16, 16, 5); visualizationProvider.Print(40, y, " Враги в лабиринте. могут стрелять по кораблю игрока");
            y += 20; visualizationProvider.DrawTexturePart(28, y + 12, "WTTexture", 16, 16, 4); visualizationProvider.Print(40, y, " Вражеский снаряд, столкновение с ним обычно смертельно");
            y += 20; visualizationProvider.DrawTexturePart(28, y + 12, "WTTexture", 16, 16, 8); visualizationProvider.Print(40, y, " Переключатель. Включает/выключает преграды в лабиринте");
            y += 20; visualizationProvider.DrawTexturePart(28, y + 12, "WTTexture", 16, 16, 9); visualizationProvider.Print(40, y, " Стена, состояние которой зависит от переключателя");
            y += 20; visualizationProvider.DrawTexturePart(28, y + 12, "WTTexture", 16, 16, 10); visualizationProvider.Print(40, y, " Небольшой бонус");
            y += 20; visualizationProvider.DrawTexturePart(28, y + 12, "WTTexture", 16, 16, 11); visualizationProvider.Print(40, y, " Декоративный блок, не препятствует движению игрока");
            y += 20; visualizationProvider.DrawTexturePart(28, y + 12, "WTTexture", 16, 16, 12); visualizationProvider.Print(40, y, " Мигающий блок, становится препятствием для игрока на некоторое время");
            y += 20; visualizationProvider.DrawTexturePart(28, y + 12, "WTTexture", 16, 16, 15); visualizationProvider.Print(40, y, " Телепорт. Позволяет игроку преодолевать большие расстояниие или непроходимые препятствия");

            y += 20;
            // The ship icon is made of two adjacent cells 16 pixels apart, with the turret texture
            // rotated 45 degrees on top; WTMapView draws the ship from the same two cells.
            visualizationProvider.DrawTexturePart(20, y + 12, "WTTexture", 16, 16, 3); visualizationProvider.DrawTexturePart(36, y + 12, "WTTexture", 16, 16, 7);
            // RotateReset follows the rotated draw so the caption printed next is not rotated.
            visualizationProvider.Rotate(45); visualizationProvider.DrawTexture(28, y + 12, "WTRocketsTurrel", 1f); visualizationProvider.RotateReset();
            visualizationProvider.Print(40, y, " Ваш корабль. Берегите его!");

            y += 20;
            // One 90 degree rotation covers all three rocket textures before the reset. The
            // caption starts at x = 150, past the last rocket at x = 128.
            visualizationProvider.Rotate(90);
            visualizationProvider.DrawTexture(28, y + 12, "WTRocketsPlayer", 1f);
            visualizationProvider.DrawTexture(68, y + 12, "WTRocketsEnemy", 1f);
            visualizationProvider.DrawTexture(128, y + 12, "WTRocketsEnemy2", 1f);
            visualizationProvider.RotateReset();
            visualizationProvider.Print(150, y, " Ваша ракета и 2 типа вражеских ракет");

            y += 30;
            visualizationProvider.Print(20, y, " Игра происходит в двух плоскостях. Одна плоскость - это лабиринт.");
            y += 20; visualizationProvider.Print(20, y, " Вторая плоскость без всяких препятствий, там происходит ракетная битва");
            y += 20; visualizationProvider.Print(20, y, " Повреждения в обоих плоскостях отражаются на корабле");
            y += 20; visualizationProvider.Print(20, y, " Корабль в лабиринте управляется курсорными клавишами и кнопками WASD");
            y += 20; visualizationProvider.Print(20, y, " Вражеские ракеты сбираются мышкой. Но будьте осторожнее - тратится энергия");
            y += 40; visualizationProvider.Print(20, y, " Нажмите Any Key или кнопку мыши для продолжения");
        }
    }
}
