/*
 * Renders the maze around the player's ship, a minimap of walls and on-screen notices, all driven
 * by controller events. WTSynchronizeMap supplies the map array, WTPlayerShipPos gives the ship's
 * map position, and Cursor sets the turret angle and finds the tile under the pointer. Pause,
 * edit-mode, switch and restart events set flags and countdowns that DrawObject reads on each
 * frame. In edit mode a left click sends WTSetBlockTo for the clicked tile, and F8 toggles the
 * text panel through WTTextViewShow. ClearLinks unloads the switch sound and removes every
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Base;
using Base.Controller;
using Base.Controller.Events;
using Base.View;
using VisualizationDebug.WalkThrough.Blocks;

namespace VisualizationDebug.WalkThrough
{
    class WTMapView : TViewObject
    {
        int radarAngle = 0;
        int posX = 0;
        int posY = 0;
        /// <summary>
        /// The ship's screen position and the map's pivot. These defaults apply until Init
        /// recentres them on the canvas.
        /// </summary>
        int mapPosX = 400;
        int mapPosY = 300;
        string CodeNum = "";
        double angle = 0;
        int blockposX;
        int blockposY;
        WTMapArray mapArray = null;
        TController _controller;
        bool EditMode;
        /// <summary>
        /// One countdown per switch change. Each starts at 100 and drops by one per drawn frame
        /// while its notice shows.
        /// </summary>
        List<int> switchers = new List<int>();
        bool paused;
        int restartedLevel = 0;

        bool linesShow = true;
        public WTMapView(TController controller) : base(controller)
        {
            _controller = controller;
            EditMode = false;
            paused = false;
            _controller.AddEventHandler("WTSynchronizeMap", SynchronizeMapEH);
            _controller.AddEventHandler("WTPlayerShipPos", PlayerShipPosEH);
            _controller.AddEventHandler("WTBlockPos", BlockPosEH);
            _controller.AddEventHandler("Keyboard", keyboardEH);
            _controller.AddEventHandler("Cursor", cursorEH);
            _controller.AddEventHandler("WTEditModeSet", EditModeEH);
            _controller.AddEventHandler("WTBlockSwitchChanged", WTBlockSwitchChanged);
            _controller.AddEventHandler("WTLevelFinishRestart", LevelFinishRestart);

            _controller.AddEventHandler("WTPause",WTPaused);
            _controller.AddEventHandler("WTUnPause",WTUnPaused);

            // The sound is loaded at construction and unloaded in ClearLinks, under the same key
            // that WTBlockSwitchChanged plays.
            _controller.StartEvent("SoundLoad", this, SoundLinkEventArgs.Link("WTBlockSwitchChangedSound", "Resources/switcher.wav"));
        }

        public override void ClearLinks()
        {
            _controller.StartEvent("SoundUnload", this, MessageEventArgs.Msg("WTBlockSwitchChangedSound"));

            _controller.RemoveEventHandler("WTSynchronizeMap", SynchronizeMapEH);
            _controller.RemoveEventHandler("WTPlayerShipPos", PlayerShipPosEH);
            _controller.RemoveEventHandler("WTBlockPos", BlockPosEH);
            _controller.RemoveEventHandler("Keyboard", keyboardEH);
            _controller.RemoveEventHandler("Cursor", cursorEH);
            _controller.RemoveEventHandler("WTEditModeSet", EditModeEH);
            _controller.RemoveEventHandler("WTBlockSwitchChanged", WTBlockSwitchChanged);
            _controller.RemoveEventHandler("WTLevelFinishRestart", LevelFinishRestart);
            _controller.RemoveEventHandler("WTPause", WTPaused);
            _controller.RemoveEventHandler("WTUnPause", WTUnPaused);

            _controller = null;
            EditMode = false;
        }

        void EditModeEH(object sender, EventArgs e)
        {
            IntegerEventArgs i = e as IntegerEventArgs;
            // A value of 1 turns edit mode on and any other integer turns it off; arguments of
            // another type leave the mode unchanged.
            if (i!=null) EditMode = i.i == 1;
        }
        void cursorEH(object o, EventArgs args) { cursor(o, args as PointEventArgs); }
        void keyboardEH(object o, EventArgs args) { keyboard(o, args as InputEventArgs); }

        void BlockPosEH(object o, EventArgs args) { BlockPos(o, args as PointEventArgs); }
        void PlayerShipPosEH(object o, EventArgs args) { PlayerShipPos(o, args as PointEventArgs); }
        void SynchronizeMapEH(object o, EventArgs args) { SynchronizeMap(o, args as WTMapArrayEventArgs); }

        void WTUnPaused(object sender, EventArgs e)
        {
            paused = false;
        }

        void WTPaused(object sender, EventArgs e)
        {
            paused = true;
        }

        void LevelFinishRestart(object sender, EventArgs e)
        {
            restartedLevel = 100;
        }

        void WTBlockSwitchChanged(object sender, EventArgs e)
        {
            switchers.Add(100);
            _controller.StartEvent("SoundStart", this, MessageEventArgs.Msg("WTBlockSwitchChangedSound"));
        }
        public override void Init(TVisualizationProvider visualizationProvider)
        {
            // With the pivot at the canvas centre the ship stays centred, because every tile is
            // drawn shifted by mapPos minus the ship position.
            mapPosX = visualizationProvider.CanvasWidth / 2;
            mapPosY = visualizationProvider.CanvasHeight / 2;
        }
        void cursor(object sender, PointEventArgs p)
        {
            int x = p.Pt.X - mapPosX;
            int y = p.Pt.Y - mapPosY;
            // The angle is in degrees with 0 pointing up. A cursor straight above the centre gives
            // Atan2(-10, 0) = -90, plus 90 = 0; straight right gives 0 + 90 = 90.
            angle = Math.Atan2(y, x) * 180.0 / Math.PI + 90.0;
            // Integer division truncates toward zero. For example, mapPosX 400, posX 0 and cursor
            // x 410 give (400 - 0 - 410 - 6) / 16 = -1, which is column 1. The Y formula adds 6
            // and subtracts one row instead.
            blockposX = Math.Abs((mapPosX - posX - p.Pt.X - 6) / 16);
            blockposY = Math.Abs((mapPosY - posY - p.Pt.Y + 6) / 16 - 1);
            WTMapObject mo = mapArray.GetTile(blockposX * 16, blockposY * 16);
            CodeNum = "";
            if (mo == null) return;
            // Each matching type check overwrites CodeNum, so the last match wins.
            WTBlockFlash bf = mo as WTBlockFlash;
            if (bf != null) CodeNum = "Код " + bf.codeNum + " flash " + bf.getCodeNumBase() + " ";
            WTBlockSwitchable bs = mo as WTBlockSwitchable;
            if (bs != null) CodeNum = "Код " + bs.CodeNum + " ПСтена";
            WTBlockSwitcher bsw = mo as WTBlockSwitcher;
            if (bsw != null) CodeNum = "Код " + bsw.CodeNum + " Переключатель";
            WTBlockTurret bt = mo as WTBlockTurret;
            if (bt != null) CodeNum = "Код " + bt.CodeNum + " Турель";
            WTBlockWTBlock bw = mo as WTBlockWTBlock;
            if (bw != null) CodeNum = "Код " + bw.SecretID + " Секрет";
            WTBlockTeleport bk = mo as WTBlockTeleport;
            if (bk != null) 
            {
                CodeNum = "Код " + bk.CodeNum + " Телепорт";
                if (bk.IsStart) CodeNum += " Старт"; else CodeNum += " Финиш";
            }
        }
        void keyboard(object sender, InputEventArgs inputEventArgs)
        {
            if (inputEventArgs.IsKeyPressed(Keys.LButton))
            {
                
                    // Clicks do nothing outside edit mode. The tile index uses the same formula as
                    // cursor, with the click position taken from the input arguments, and is sent
                    // as index times 16.
                    if (!EditMode) return;
                    blockposX = Math.Abs((mapPosX - posX - inputEventArgs.cursorX - 6) / 16);
                    blockposY = Math.Abs((mapPosY - posY - inputEventArgs.cursorY + 6) / 16 - 1);

                    // отсылаем сигнал

                    _controller.StartEvent("WTSetBlockTo", this, PointEventArgs.Set(blockposX * 16, blockposY * 16));
            }
            if (inputEventArgs.IsKeyPressed(Keys.F8))
            {
                // F8 flips the local flag and broadcasts it, so WTTextView hides or shows its
                // lines to match.
                linesShow = !linesShow;
                _controller.StartEvent("WTTextViewShow", this, BooleanEventArgs.Send(linesShow));
            }
            
        }
        void BlockPos(object sender, PointEventArgs pointEventArgs)
        {
        }
        void PlayerShipPos( object sender, PointEventArgs p)
        {
            posX = p.Pt.X;
            posY = p.Pt.Y;
        }
        void SynchronizeMap(object sender, WTMapArrayEventArgs e)
        {
            mapArray = e._map;
        }

        protected override void DrawObject(TVisualizationProvider visualizationProvider, TView view)
        {
            // While paused nothing is drawn, the minimap and notices included, and the countdowns
            // do not advance.
            if (paused) return;
            WTMapObject mo = mapArray.GetTile(blockposX * 16, blockposY * 16);
            string CodeNumBlock = "";
            if (mo != null)
            {
                CodeNumBlock = mo.typeBlock.ToString();
                string typeName = mo.GetType().ToString();
                CodeNumBlock += typeName.Substring(typeName.LastIndexOf("."));
            }

            // Коррекция относительно положения карты
            int rl = mapPosX - posX;
            // Together with rl, this shifts map coordinates to the screen so that a point at the
            // ship's position lands on the pivot (mapPosX, mapPosY).
            int rt = mapPosY - posY;
            
            // Отображаем весь лабиринт
            visualizationProvider.SetColor(15, 50, 15, 255);
            foreach (WTMapObject p in mapArray.mo)
            {
                // Код тайлика
                int idLine = (int)p.typeBlock;
                // A tile's position is its map coordinate plus its current offset, and its
                // distance to the ship is measured from that point.
                int _x = p.mapCoordX + p.offsetX;
                int _y = p.mapCoordY + p.offsetY;
                // соотношение с игроком
                int _dx = posX - _x;
                int _dy = posY - _y;
                double _len = Math.Sqrt(_dx * _dx + _dy * _dy);
                // отображаем на миникарте
                if ((_len < 1020)&&(p.typeBlock==WTTypeBlocks.Wall))  // масштаб на миникарте - 1 к 16
                {
                    // Walls within 1020 units are plotted at 1/16 scale near the bottom-left
                    // corner. With the pivot at 400, a wall 160 units right of the ship is at
                    // screen x 560, giving minimap x 560 / 16 + 100 = 135.
                    int _mx = (_x + rl) / 16 + 100;
                    int _my = (_y + rt) / 16 - 100 + visualizationProvider.CanvasHeight;
                    visualizationProvider.Line(_mx, _my, _mx+1, _my+1);
                }
                
                // отображаем тайлики
                if (_len < 350)
                {
                    // In edit mode, tiles within 350 units are drawn; otherwise only those within
                    // 200 units are drawn.
                    if (!EditMode && _len > 200)
                    {
                        continue;
                    }
                    visualizationProvider.DrawTexturePart(_x + rl, _y + rt, "WTTexture", 16, 16, idLine);
                    // In edit mode, WTBlockWTBlock tiles get cell 13 drawn over them so they stand
                    // apart from ordinary tiles.
                    if ((p is WTBlockWTBlock) && EditMode) visualizationProvider.DrawTexturePart(_x + rl, _y + rt, "WTTexture", 16, 16, 13);
                }
            }
            
            // карта и сам корабль
            visualizationProvider.SetColor(160, 160, 0, 255);
            
            int mx = mapPosX / 16 + 100;
            int my = mapPosY / 16 - 100 + visualizationProvider.CanvasHeight;
            visualizationProvider.Line(mx, my, mx + 1, my + 1);

            // The hull is drawn from two adjacent cells. The turret is then rotated to the cursor
            // angle, and the rotation is reset before later drawing.
            visualizationProvider.DrawTexturePart(mapPosX, mapPosY, "WTTexture", 16, 16, 3);
            visualizationProvider.DrawTexturePart(mapPosX+16, mapPosY, "WTTexture", 16, 16, 7);
            visualizationProvider.Rotate((int)angle);
            visualizationProvider.DrawTexture(mapPosX+8, mapPosY, "WTRocketsTurrel", 1f);
            visualizationProvider.RotateReset();

            // описание текущих режимов
            if (EditMode)
            {
                visualizationProvider.Print(30, visualizationProvider.CanvasHeight - 50, "Редактирование LK OP UI U TR 12");
            }

            // индикация - переключатель изменил своё состояние
            if (switchers.Count > 0)
            {
                visualizationProvider.SetColor(255, 255, 255, 255);
                List<int> dels = new List<int>();
                // Each live countdown prints one notice line, stacked 16 pixels apart from y =
                // 300, and is decremented. Expired entries are removed after the loop by value
                // (-1), one removal per expired countdown.
                for (int i = 0; i < switchers.Count; i++)
                {
                    int t = switchers[i];
                    t--;
                    switchers[i] = t;
                    if (t < 0)
                    {
                        dels.Add(t);
                    }
                    visualizationProvider.Print(450, 300 + i * 16, "Переключатель изменил своё состояние");
                }
                foreach (int i in dels)
                {
                    switchers.Remove(i);
                }
            }

            // индикация - уровень перезапущен
            if (restartedLevel > 0)
            {
                // The notice shows for 100 drawn frames after a restart.
                restartedLevel--;
                visualizationProvider.SetColor(255, 255, 255, 255);
                visualizationProvider.Print(450, 280, "Уровень перезапущен");
            }
        }
    }
}
