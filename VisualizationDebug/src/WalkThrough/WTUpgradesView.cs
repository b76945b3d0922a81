/*
 * Upgrade shop screen. On creation it reads the score as money through WTScoreGet, then lists
 * every entry of WTModule.Upgrades with its costs and whether it is owned. The player moves the
 * selection (upgradeNum) with WASD or the mouse and buys with Enter or a left click. A purchase
 * subtracts the cost through WTScoreAdd, reads the score back into money, and sends WTUpgradeSet.
 * Esc or the right button queue WTUpgradesViewEnd, whose handler unsubscribes and clears the
 * controller.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Base;
using Base.Controller;
using Base.Controller.Events;
using Base.View;
using PointEventArgs = Base.Controller.Events.PointEventArgs;
using System.Windows.Forms;

namespace VisualizationDebug.WalkThrough
{
    /// <summary>
    /// магазин
    /// </summary>
    class WTUpgradesView : TViewObject
    {
        TController _controller;
        int keyboardPause;

        int money = 0;
        EnumUpgrades upgradeNum = EnumUpgrades.Warheads1;
        int height = 0, width = 0;


        public WTUpgradesView(TController controller) : base(controller)
        {
            _controller = controller;
            _controller.AddEventHandler("Keyboard", OnKeyboard);
            _controller.AddEventHandler("Cursor", OnCursor);
            _controller.AddEventHandler("WTUpgradesViewEnd", UpgradesEnd);
            // money is read from e1.i after the event, so the WTScoreGet handler is expected to
            // store the score in that object.
            IntegerEventArgs e1 = IntegerEventArgs.Send(0);
            _controller.StartEvent("WTScoreGet", this, e1);
            money = e1.i;
        }

        public void UpgradesEnd(object sender, EventArgs eventArgs)
        {
            _controller.RemoveEventHandler("WTUpgradesViewEnd", UpgradesEnd);
            _controller.RemoveEventHandler("Keyboard", OnKeyboard);
            _controller.RemoveEventHandler("Cursor", OnCursor);
            _controller = null;
        }

        void OnCursor(object sender, EventArgs e)
        {
            CursorMoved(sender, e as Base.Controller.Events.PointEventArgs);
        }

        void CursorMoved(object sender, PointEventArgs point)
        {
            Point p = point.Pt;
            // Rows start at y 130 and are 32 tall; y 200 gives (200 - 130) / 32 = 2, the third
            // row.
            bool isOverRect = (0 < p.X && p.X < 400 && 130 < p.Y && p.Y < 130 + 32 * WTModule.Upgrades.Count);
            int row = -1;
            if (isOverRect)
            {
                row = (p.Y - 130) / 32;
                if (row > (WTModule.Upgrades.Count + 1)) { row = -1; }
            }
            // The row index is taken directly as the enum value, so hovering moves the selection
            // without buying anything.
            if (row > -1) upgradeNum = (EnumUpgrades) row;
        }

        void OnKeyboard(object o, EventArgs args)
        {
            keyboard(o, args as Base.Controller.Events.InputEventArgs);
        }

        void keyboard(object sender, Base.Controller.Events.InputEventArgs inp)
        {
            // Acts on one keyboard event in five, to slow down key repeat.
            keyboardPause++;
            if (keyboardPause < 5) return;
            keyboardPause = 0;

            // W and A both step back, and S and D both step forward.
            if (inp.IsKeyPressed(Keys.W))
            {
                SelectUpgradePrev();
            }
            if (inp.IsKeyPressed(Keys.A))
            {
                SelectUpgradePrev();
            }
            if (inp.IsKeyPressed(Keys.S))
            {
                SelectUpgradeNext();
            }
            if (inp.IsKeyPressed(Keys.D))
            {
                SelectUpgradeNext();
            }

            if (inp.IsKeyPressed(Keys.Enter))
            {
                BuyUpgrade();
            }

            if (inp.IsKeyPressed(Keys.RButton))
            {
                _controller.AddToOperativeStore(this,
                    Base.Controller.Events.StoredEventEventArgs.Stored("WTUpgradesViewEnd", this, EventArgs.Empty));
            }

            if (inp.IsKeyPressed(Keys.Escape))
            {
                _controller.AddToOperativeStore(this,
                    Base.Controller.Events.StoredEventEventArgs.Stored("WTUpgradesViewEnd", this, EventArgs.Empty));
            }

            if (inp.IsKeyPressed(Keys.LButton))
            {
                BuyUpgrade();
            }
        }


        /// <summary>
        /// Adds 100 to the stored score and to the local copy together, so the two stay equal.
        /// </summary>
        void GiveMoney()
        {
            int sum = 100;
            _controller.StartEvent("WTScoreAdd", this, IntegerEventArgs.Send(sum));
            money += sum;
        }

        void BuyUpgrade()
        {
            int upgCost = WTModule.Upgrades[upgradeNum].GainCost;
            bool upgradeIsSetted = WTModule.Upgrades[upgradeNum].IsSetted;
            // A purchase needs enough money and the upgrade must not be owned yet; otherwise
            // nothing happens.
            if (upgCost <= money && !upgradeIsSetted)
            {
                // The same argument object is used twice: WTScoreAdd applies -cost, then
                // WTScoreGet writes the new score into it. For example, money 500 and cost 200
                // lead to a read of 300 if the score handlers keep the total.
                IntegerEventArgs e1 = IntegerEventArgs.Send(-upgCost);
                _controller.StartEvent("WTScoreAdd", this, e1);
                _controller.StartEvent("WTScoreGet", this, e1);
                money = e1.i;
                _controller.StartEvent("WTUpgradeSet", this, WTUpgradesEventArgs.Get(upgradeNum));
            }
        }

        void SelectUpgradeNext()
        {
            // Stepping past the last name wraps to Warheads1; the wrap tests treat the enum values
            // as 0 to count - 1.
            upgradeNum = (EnumUpgrades)( (int)upgradeNum + 1);
            if ((int)upgradeNum > Enum.GetNames(typeof(EnumUpgrades)).Length - 1)
            {
                upgradeNum = EnumUpgrades.Warheads1;
            }
        }

        void SelectUpgradePrev()
        {
            upgradeNum = (EnumUpgrades)((int)upgradeNum - 1);
            if ((int)upgradeNum < 0)
            {
                // Stepping back from 0 goes to the last enum value.
                upgradeNum = (EnumUpgrades)(Enum.GetNames(typeof(EnumUpgrades)).Length-1);
            }
        }

        public override void Init(TVisualizationProvider visualizationProvider)
        {
            height = visualizationProvider.CanvasHeight;
            width = visualizationProvider.CanvasWidth;
        }

        #region drawing

        protected override void DrawObject(TVisualizationProvider visualizationProvider, TView view)
        {
            visualizationProvider.SetColor(Color.Yellow);
            visualizationProvider.SetBackgroundColor(0, 30, 0, 255);


            visualizationProvider.Print(30, 60, "денег : " + money);

            int yN = 100;
            foreach (KeyValuePair<EnumUpgrades, WTUpgradeInfo> info in WTModule.Upgrades)
            {
                yN += 32;
                visualizationProvider.SetColor(Color.White);
                // Texture names are 1-based, so key 0 draws "WTUPG1"; unowned upgrades get the
                // "WTUPGnone" overlay drawn in a faint colour.
                visualizationProvider.DrawTexture(20, yN + 10, "WTUPG" + (((int) info.Key) + 1),
                                                  1);
                if (!info.Value.IsSetted)
                {
                    visualizationProvider.SetColor(155, 155, 155, 155);
                    visualizationProvider.DrawTexture(20, yN + 10, "WTUPGnone", 1);
                }
                if (info.Value.IsSetted) visualizationProvider.Print(72, yN, "+");
                int upgCost = info.Value.GainCost;
                // Uses the same conditions as BuyUpgrade, so grey rows are those a click would not
                // buy.
                bool canBuy = true;
                if (upgCost > money) canBuy = false;
                if (info.Value.IsSetted) canBuy = false;

                if (canBuy)
                    visualizationProvider.SetColor(Color.White);
                else
                    visualizationProvider.SetColor(Color.Gray);

                visualizationProvider.Print(230, yN, info.Value.UpgradeType.ToString());


                visualizationProvider.Print(85, yN, info.Value.GainCost.ToString().PadLeft(5));
                visualizationProvider.Print(135, yN, info.Value.UseCost1.ToString().PadLeft(4));
                visualizationProvider.Print(175, yN, info.Value.UseCost2.ToString().PadLeft(4));
                if (upgradeNum == info.Key)
                {
                    visualizationProvider.SetColor(Color.White);
                    // Three lines connect the selected row to the description panel at y 160.
                    visualizationProvider.Line(45, yN + 30, 370, yN + 30);
                    visualizationProvider.Line(370, yN + 30, 450, 160);
                    visualizationProvider.Line(450, 160, 800, 160);
                }
                
            }
            visualizationProvider.SetColor(Color.White);
            bool upgradeIsSetted = (WTModule.Upgrades[upgradeNum].IsSetted);
            visualizationProvider.Print(470, 160, upgradeNum + ". " + WTModule.Upgrades[upgradeNum].Name);
            if (upgradeIsSetted)
            {
                visualizationProvider.SetColor(Color.Silver);
                // The text is printed twice, one pixel apart, silver under a colour, which gives
                // it a shadow.
                visualizationProvider.Print(451, 141, "Улучшение приобретено ");
                visualizationProvider.SetColor(Color.Green);
                visualizationProvider.Print(450, 140, "Улучшение приобретено ");
            }else
            {
                visualizationProvider.SetColor(Color.Silver);
                visualizationProvider.Print(451, 141, "Не приобретено");
                visualizationProvider.SetColor(Color.Red);
                visualizationProvider.Print(450, 140, "Не приобретено");
            }

            List<string> infoSt = new List<string>();
            string[] msgs = new string[] { WTModule.Upgrades[upgradeNum].Description };
            foreach (string msg in msgs)
            {
                string msg2 = msg;
                // Wraps the description at the last space within 40 characters, or at 40
                // characters when they hold no space.
                while (msg2.Length > 40)
                {
                    string cut = msg2.Substring(0, 40);
                    int space = cut.LastIndexOf(" ");
                    if (space >= 0) cut = cut.Substring(0, space);
                    infoSt.Add(cut);
                    msg2 = msg2.Substring(space >= 0 ? cut.Length + 1 : cut.Length);
                }
                infoSt.Add(msg2);
            }
            visualizationProvider.SetColor(Color.Silver);
            int m = 0;
            foreach (string s in infoSt)
            {
                m++;
                // Description lines are 15 pixels apart, starting at y 175 just below the title.
                visualizationProvider.Print(450, 160 + m*15, s);
            }


            string help = "Помощь - Перемещение мыши (просмотр), клик (покупка). Esc(выход)";
            visualizationProvider.SetColor(Color.White);
            visualizationProvider.Print(20, height - 20, help);
            

        }

        #endregion

    }
}
