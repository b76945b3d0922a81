/*
 * Owns the level's WTMapArray and drives it from controller events. On each loop tick it advances
 * the map objects and tests the ship position against the map. It then raises stop and collision
 * events and broadcasts the corrected ship position. SetEvents must run first: it builds the map
 * for Level, places the ship and subscribes the handlers, and ClearLinks deletes the objects and
 * removes the same subscriptions. WTPause and WTUnPause detach and reattach only the tick and
 * keyboard handlers. Editor state such as the block type, Direction, codeNum and Seconds decides
 * what SetBlock places when a WTSetBlockTo event arrives.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using Base.Model;
using Base.Controller;
using Base.Controller.Events;

using VisualizationDebug.WalkThrough.Blocks;
namespace VisualizationDebug.WalkThrough
{
    class WTMapModel : TModelObject
    {
        /// <summary>
        /// Number of loop ticks during which SetBlock is ignored after a turret or flash block is
        /// placed. With 5, placements are rejected until five ticks have decremented BlockPause to
        /// 0.
        /// </summary>
        const int BlockPauseMax = 5;

        #region controller

        TController _controller = null;
        public override void SetEvents(TController controller)
        {
            _controller = controller;

            // _controller must already be set, because the WTMapArray constructor subscribes
            // through it. The map must exist before InitPosition reads the start points from it.
            _map = new WTMapArray(_controller, Level);

            EditMode = false;
            InitPosition();

            _controller.AddEventHandler("WTPlayerShipPosChanged", onChangePosEH);
            _controller.AddEventHandler("WTBeginLoop", mapOperations);
            _controller.AddEventHandler("Keyboard", KeyboardForEditEH);
            _controller.StartEvent("WTSynchronizeMap", this, WTMapArrayEventArgs.send(_map));

            _controller.AddEventHandler("WTSetBlockTo", SetBlockEH);
            _controller.AddEventHandler("WTBlockDel", BlockDelEH);
            _controller.AddEventHandler("WTBlockAdd", BlockAddEH);

            _controller.AddEventHandler("WTLevelFinishRestart", LevelFinishRestart);
            _controller.AddEventHandler("WTLevelFinishDefeat", LevelFinishDefeat);
            _controller.AddEventHandler("WTLevelReKey", ReKeyEH);

            _controller.AddEventHandler("WTPause", WTPaused);
            _controller.AddEventHandler("WTUnPause", WTUnPaused);


            SendLevelName();
        }

        public override void ClearLinks()
        {
            foreach (WTMapObject o in _map.mo)
            {
                // Objects are deleted before the map drops its own handler. _controller is cleared
                // last, because every RemoveEventHandler call needs it.
                o.Delete();
            }

            _map.ClearLinks();
            _map = null;
            EditMode = false;

            _controller.RemoveEventHandler("WTSetBlockTo", SetBlockEH);
            _controller.RemoveEventHandler("WTBlockDel", BlockDelEH);
            _controller.RemoveEventHandler("WTBlockAdd", BlockAddEH);

            _controller.RemoveEventHandler("WTLevelReKey", ReKeyEH);
            _controller.RemoveEventHandler("WTPlayerShipPosChanged", onChangePosEH);
            _controller.RemoveEventHandler("WTBeginLoop", mapOperations);
            _controller.RemoveEventHandler("Keyboard", KeyboardForEditEH);

            _controller.RemoveEventHandler("WTLevelFinishRestart", LevelFinishRestart);
            _controller.RemoveEventHandler("WTLevelFinishDefeat", LevelFinishDefeat);

            _controller.RemoveEventHandler("WTPause", WTPaused);
            _controller.RemoveEventHandler("WTUnPause", WTUnPaused);

            _controller = null;
        }

        void WTUnPaused(object sender, EventArgs e)
        {
            _controller.AddEventHandler("WTBeginLoop", mapOperations);
            _controller.AddEventHandler("Keyboard", KeyboardForEditEH);
        }
        void WTPaused(object sender, EventArgs e)
        {
            // While paused, neither the map tick nor Escape handling runs, until WTUnPause
            // reattaches both handlers.
            _controller.RemoveEventHandler("WTBeginLoop", mapOperations);
            _controller.RemoveEventHandler("Keyboard", KeyboardForEditEH);
        }

        void LevelFinishDefeat(object sender, EventArgs e)
        {
            // Defeat does not restart at once. It queues WTLevelFinishRestart in the operative
            // store, and the restart reloads the level from its file and places the ship again.
            _controller.AddToOperativeStore(this, StoredEventEventArgs.Stored("WTLevelFinishRestart", this, EventArgs.Empty));
        }
        void LevelFinishRestart(object sender, EventArgs e)
        {
            _map.Load(Level);
            InitPosition();
        }

        #endregion

        #region МехАИКА

        /// <summary>
        /// This fallback start of (200,200) is used when the map has no usable start point. Ship
        /// positions are the ship model's offsets added to this start.
        /// </summary>
        int startPosX = 200;
        int startPosY = 200;
        public int PShipPosX = 0;
        public int PShipPosY = 0;
        /// <summary>
        /// The position before the latest change. mapOperations restores it when the ship hits
        /// something.
        /// </summary>
        int oldPShipPosX = 0;
        int oldPShipPosY = 0;

        int speedX = 0;
        int speedY = 0;

        public int Level = 1;

        void InitPosition()
        {
            Point startPos = _map.GetStartCoordinates();
            // A start point with X equal to 0 is handled like no start point, so the previous
            // start values are kept.
            if (startPos.X != 0)
            {
                startPosX = startPos.X;
                startPosY = startPos.Y;
            }

            PShipPosX = startPosX;
            PShipPosY = startPosY;
            // Until the first position change, a collision moves the ship to one unit past the
            // start on both axes.
            oldPShipPosX = PShipPosX + 1;
            oldPShipPosY = PShipPosY + 1;
            _controller.StartEvent("WTPlayerShipResetPos", this, System.EventArgs.Empty);
        }

        WTMapArray _map;
        int BlockPause = 0;

        void BlockAddEH(object o, EventArgs args)
        {
            BlockAdd(o, args as WTMapObjectEventArgs);
        }
        void BlockAdd(object sender, WTMapObjectEventArgs objectEventArgs)
        {
            // Adds the object directly, bypassing SetTile, so an existing tile at the same
            // coordinates is not replaced.
            _map.mo.Add(objectEventArgs._obj);
        }

        void BlockDelEH(object o, EventArgs args)
        {
            BlockDel(o, args as WTMapObjectEventArgs);
        }
        void BlockDel(object sender, WTMapObjectEventArgs objectEventArgs)
        {
            // Removes the object from the list without calling its Delete.
            _map.mo.Remove(objectEventArgs._obj);
        }

        /// <summary>
        /// Order per tick: count down BlockPause, run every object's work, then test the ship's
        /// current position and velocity. On a hit, the ship goes back to its previous position and
        /// WTPlayerShipStop is raised. For bullets, which include stored WTBlock tiles,
        /// WTMapDeleteBullet is raised before WTShipCollisionBullet, and WTMapArray handles it by
        /// deleting the bullet. The position event is sent every tick, after any correction.
        /// </summary>
        void mapOperations(object sender, System.EventArgs e)
        {
            if (BlockPause > 0) BlockPause--;
            _map.Work();
            //проверка на столкновение с картой
            WTMapObject mo = _map.GetCollision(PShipPosX, PShipPosY, speedX, speedY);
            if (mo != null)
            {
                PShipPosX = oldPShipPosX;
                PShipPosY = oldPShipPosY;
                _controller.StartEvent("WTPlayerShipStop", this, System.EventArgs.Empty);
                if (mo.typeBlock != WTTypeBlocks.Bullet)
                {
                    _controller.StartEvent("WTShipCollision", this, System.EventArgs.Empty);
                }
                else
                {
                    _controller.StartEvent("WTMapDeleteBullet", this, WTMapObjectEventArgs.send(mo));
                    _controller.StartEvent("WTShipCollisionBullet", this, System.EventArgs.Empty);
                }
            }
            _controller.StartEvent("WTPlayerShipPos", this, PointEventArgs.Set(PShipPosX, PShipPosY));
        }

        void onChangePosEH(object o, EventArgs args)
        {
            onChangePos(o, args as ModelObjectEventArgs);
        }
        /// <summary>
        /// Only events carrying a WTPlayerShipModel are handled. Example: posX 12 with startPosX
        /// 200 gives PShipPosX 212. Speeds are taken from the ship's oldSpeed values.
        /// </summary>
        public void onChangePos(object sender, ModelObjectEventArgs e)
        {
            WTPlayerShipModel ps = e.modelObject as WTPlayerShipModel;
            if (ps == null) return;

            oldPShipPosX = PShipPosX;
            oldPShipPosY = PShipPosY;
            PShipPosX = Convert.ToInt32(ps.posX) + startPosX;
            PShipPosY = Convert.ToInt32(ps.posY) + startPosY;

            speedX = Convert.ToInt32(ps.oldSpeedX);
            speedY = Convert.ToInt32(ps.oldSpeedY);
        }

        public void FillVictoryEA(WTVictoryViewEventArgs ea)
        {
            ea.SecretsAll = _map.GetSecretsCountAll();
            ea.SparesAll = _map.GetSparesCountAll();
        }

        void ReKeyEH(object o, EventArgs args)
        {
            ReKey(o, args as IntegerEventArgs);
        }
        void ReKey(object sender, IntegerEventArgs e)
        {
            // Each Escape schedules this event with the KeyCount reached at that moment, so only
            // the latest one resets. Example: two presses send 1 and 2; the event with 1 is
            // ignored because 1 < 2, and the event with 2 clears the count and lastKey.
            if (e.i < KeyCount) return;
            KeyCount = 0;
            lastKey = Keys.LWin;
        }

        #endregion

        #region редакция

        bool EditMode = false;

        int Direction = 0;
        int MaxMove = 4;
        WTTypeBlocks typeBlock;
        int codeNum = 0;
        int Seconds = 0;

        Keys lastKey;

        void KeyboardForEditEH(object o, EventArgs args)
        {
            KeyboardForEdit(o, args as InputEventArgs);
        }
        void KeyboardForEdit(object sender, InputEventArgs inp)
        {
            // While the last accepted key is still held, input is ignored, so holding Escape
            // raises WTPause only once.
            if (inp.IsKeyPressed(lastKey))
            {
                return;
            }
            else
            {
                lastKey = Keys.LWin;
                if (inp.IsKeyPressed(Keys.Escape))
                {
                    lastKey = Keys.Escape;
                    _controller.StartEvent("WTPause", this, System.EventArgs.Empty);
                    KeyCount++;
                    // Schedules the re-enable 150 ms later, carrying the press count at this
                    // moment.
                    _controller.AddToStore(this, StoredEventEventArgs.StoredMilliseconds(150, "WTLevelReKey", this, IntegerEventArgs.Send(KeyCount)));
                }
            }
        }

        int KeyCount = 0;


        void SetBlockEH(object o, EventArgs args)
        {
            SetBlock(o, args as PointEventArgs);
        }
        void SetBlock(object sender, PointEventArgs e)
        {
            // The BlockPause check rejects requests during the pause after a turret or flash
            // block. The Delete type removes the non-bullet tile at the point instead of placing
            // one.
            if (BlockPause > 0) return;
            if (typeBlock != WTTypeBlocks.Delete)
            {
                WTMapObject mo = _map.SetTile(e.Pt.X, e.Pt.Y, typeBlock);
                // SetTile may return the existing tile when the type already matches. In that case
                // Init below reconfigures it with the current settings.
                if (mo == null) return;

                int dirX = 0;
                int dirY = 0;
                // Direction 0..3 maps to up, right, down, left; any other value leaves dirX and
                // dirY at 0.
                if (Direction == 0) { dirX = 0; dirY = -1; }
                if (Direction == 1) { dirX = 1; dirY = 0; }
                if (Direction == 2) { dirX = 0; dirY = +1; }
                if (Direction == 3) { dirX = -1; dirY = 0; }

                //механические блоки
                switch (typeBlock)
                {
                    case WTTypeBlocks.CheckPoint: break;
                    // Travel is the direction times 16 units times MaxMove. Example: Direction 1
                    // with MaxMove 4 gives Init(64, 0, codeNum, Seconds, 20). codeNum then
                    // increments and is broadcast.
                    case WTTypeBlocks.Enemy:
                        ((WTBlockTurret)mo).Init(dirX * 16 * MaxMove, dirY * 16 * MaxMove, codeNum, Seconds, 20);
                        codeNum++;
                        _controller.StartEvent("WTEditCodeNum", this, IntegerEventArgs.Send(codeNum));
                        BlockPause = BlockPauseMax;
                        break;
                    case WTTypeBlocks.Flash:
                        ((WTBlockFlash)mo).Init(Seconds);
                        BlockPause = BlockPauseMax;
                        break;
                    case WTTypeBlocks.Moved:
                        ((WTBlockMove)mo).Init(dirX * 16 * MaxMove, dirY * 16 * MaxMove);
                        break;
                    case WTTypeBlocks.PushBlock: break;
                    case WTTypeBlocks.Spare:
                        ((WTBlockSpares)mo).Init();
                        break;
                    case WTTypeBlocks.Finish: break;
                    case WTTypeBlocks.Start: break;
                    case WTTypeBlocks.SwitcherWall:
                        ((WTBlockSwitchable)mo).Init(codeNum, Direction % 2 == 0);
                        break;
                    case WTTypeBlocks.Switcher:
                        ((WTBlockSwitcher)mo).Init(codeNum, Direction % 2 == 1);
                        break;
                    case WTTypeBlocks.Teleport:
                        ((WTBlockTeleport)mo).Init(codeNum, Direction % 2 == 0);
                        break;
                    case WTTypeBlocks.WTBlock:
                        ((WTBlockWTBlock)mo).Init(codeNum);
                        break;
                }

            }
            else _map.DelTile(e.Pt.X, e.Pt.Y);
        }

    #endregion

        #region исходные функции

        void SendLevelName()
        {
            // Maps is indexed by Level itself, while the map file number is Level + 1: level 1
            // shows Maps[1] and loads "map002.wtmap".
            _controller.StartEvent("WTLevelName", this, MessageEventArgs.Msg(WTModule.Maps[Level].MapName));
        }

        /// <summary>
        /// Draws one pixel per 16-unit tile. The bounds come from every object's coordinates after
        /// integer division by 16. Example: coordinates 0 to 384 give a 25 by 25 image. An empty
        /// map list throws on the first mo[0] access.
        /// </summary>
        void SaveAsPNG(object sender, EventArgs e)
        {
            int minX = _map.mo[0].mapCoordX;
            int minY = _map.mo[0].mapCoordY;
            int maxX = _map.mo[0].mapCoordX;
            int maxY = _map.mo[0].mapCoordY;

            //определение границ карты
            foreach (WTMapObject mo in _map.mo)
            {
                if (minX > mo.mapCoordX) minX = mo.mapCoordX;
                if (minY > mo.mapCoordY) minY = mo.mapCoordY;
                if (maxX < mo.mapCoordX) maxX = mo.mapCoordX;
                if (maxY < mo.mapCoordY) maxY = mo.mapCoordY;
            }
            minX /= 16;
            minY /= 16;
            maxX /= 16;
            maxY /= 16;

            //создаём картинку
            Bitmap bitmap = new Bitmap(maxX - minX + 1, maxY - minY + 1, PixelFormat.Format32bppArgb);
            //фон
            for (int x = 0; x < bitmap.Width; x++)
            {
                for (int y = 0; y < bitmap.Height; y++)
                {
                    bitmap.SetPixel(x, y, Color.White);
                }
            }
            //объекты
            Color clr = Color.White;
            foreach (WTMapObject mo in _map.mo)
            {
                // Color.Empty marks types that are not drawn. Only walls, WTBlock, start, finish
                // and switcher tiles get a color.
                clr = Color.Empty;
                if (mo.typeBlock == WTTypeBlocks.Wall) clr = Color.Green;
                if (mo.typeBlock == WTTypeBlocks.WTBlock) clr = Color.Green;
                if (mo.typeBlock == WTTypeBlocks.Start) clr = Color.Black;
                if (mo.typeBlock == WTTypeBlocks.Finish) clr = Color.Red;
                if (mo.typeBlock == WTTypeBlocks.Switcher) clr = Color.Blue;
                //отображать можно не все
                if (clr != Color.Empty)
                {
                    int x = mo.mapCoordX / 16 - minX;
                    int y = mo.mapCoordY / 16 - minY;
                    bitmap.SetPixel(x, y, clr);
                }
            }

            // Example: level 1 is written to "Resources/map002.wtmap.png".
            bitmap.Save(_map.getFileName(Level) + ".png", ImageFormat.Png);
            bitmap.Dispose();
        }
    #endregion
    }
}
