/*
 * Level selection screen listing each map of WTModule.Maps as a row of score and time columns.
 * Controller keyboard and cursor events update the selected row (mapNum), edited column
 * (columnNum), hovered row (overMapNum) and launched row (selectedLevel), and DrawObject reads
 * them on every draw. W/S step the row only while column 0 is selected, but always pass +1 or -1
 * to the current map's SetValue for that column. Enter, or clicking the row that is already
 * current, fires WTLevelSelect, queues WTMapsViewEnd and schedules WTGameStart. Esc or the right
 * button only queue the end, whose handler unsubscribes everything and clears the controller.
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
	/// Информация об уровнях
	/// </summary>
	class WTMapsView : TViewObject
	{
		TController _controller;
		/// <summary>
		/// Counts keyboard events; only every fifth one is acted on.
		/// </summary>
		int keyboardPause;


		int mapNum = 0;
		int columnNum = 0;
        /// <summary>
        /// -1 means no level launched yet; the launched row is drawn with a "*".
        /// </summary>
        int selectedLevel = -1;
	    /// <summary>
	    /// -1 means the cursor is not over any row.
	    /// </summary>
	    int overMapNum = -1;
		int height = 0, width = 0;


		public WTMapsView(TController controller) : base(controller)
		{
			_controller = controller;
			_controller.AddEventHandler("Keyboard", OnKeyboard);
			_controller.AddEventHandler("Cursor", OnCursor);
			_controller.AddEventHandler("WTMapsViewEnd", MapsEnd);
		    selectedLevel = -1;
		}

		public void MapsEnd(object sender, EventArgs eventArgs)
		{
			_controller.RemoveEventHandler("WTMapsViewEnd", MapsEnd);
			_controller.RemoveEventHandler("Cursor", OnCursor);
            
			_controller.RemoveEventHandler("Keyboard", OnKeyboard);
			// The handlers are removed before the reference is cleared, because each removal goes
			// through the controller.
			_controller = null;
		}

        void OnCursor(object sender, EventArgs e)
        {
            CursorMoved(sender, e as Base.Controller.Events.PointEventArgs);
        }

        void CursorMoved(object sender, PointEventArgs point)
        {
            Point p = point.Pt;
            // Rows start at y 120 and are 20 tall, matching the first row that DrawObject prints
            // at yN 120.
            bool isOverRect = (0 < p.X && p.X < 800 && 120 < p.Y && p.Y < 120 + 20 * WTModule.Maps.Count);
            overMapNum = -1;
            if (isOverRect)
            {
                // For example, y 165 gives (165 - 120) / 20 = 2, the third row.
                overMapNum = (p.Y - 120) / 20;
                if (overMapNum > (WTModule.Maps.Count + 1)) { overMapNum = -1; }
            }
        }

		void OnKeyboard(object o, EventArgs args)
		{
			keyboard(o, args as Base.Controller.Events.InputEventArgs);
		}

		void keyboard(object sender, Base.Controller.Events.InputEventArgs inp)
		{
			keyboardPause++;
			// Acts on one event in five, so a held key repeats slowly instead of on every event.
			if (keyboardPause < 5) return;
			keyboardPause = 0;

			if (inp.IsKeyPressed(Keys.K))
			{
				_controller.StartEvent("NextEncoding", this, EventArgs.Empty);
			}
            if (inp.IsKeyPressed(Keys.W))
            {
                if(columnNum ==0)
                {
                    SelectMapPrev();
                }
                // With column 0 this follows the row change; in other columns the row stays put
                // and only the value changes.
                WTModule.Maps[mapNum].SetValue(columnNum, 1);
            }
            if (inp.IsKeyPressed(Keys.S))
            {
                if (columnNum == 0)
                {
                    SelectMapNext();
                }
                WTModule.Maps[mapNum].SetValue(columnNum, -1);
            }
            // A and D move the edited column over the eight columns of a row.
            if (inp.IsKeyPressed(Keys.A) && columnNum > 0) columnNum--;
            if (inp.IsKeyPressed(Keys.D) && columnNum < 7) columnNum++;

			// The end is queued rather than run here, so the handlers are removed when the
			// controller processes the stored event.
			if (inp.IsKeyPressed(Keys.RButton))
			{
				_controller.AddToOperativeStore(this,
				                                StoredEventEventArgs.Stored("WTMapsViewEnd", this, EventArgs.Empty));
			}

			if (inp.IsKeyPressed(Keys.Escape))
			{
				_controller.AddToOperativeStore(this,
				                                StoredEventEventArgs.Stored("WTMapsViewEnd", this, EventArgs.Empty));
			}

			if (inp.IsKeyPressed(Keys.Enter))
			{
				// Enter launches the row chosen with the keyboard.
				selectedLevel = mapNum;
				_controller.StartEvent("WTLevelSelect", this, IntegerEventArgs.Send(mapNum));
				_controller.AddToOperativeStore(this,
				                                StoredEventEventArgs.Stored("WTMapsViewEnd", this, EventArgs.Empty));
				// WTGameStart is stored to fire 10 milliseconds later, after the view-end event
				// has been queued.
				_controller.AddToStore(this, StoredEventEventArgs.StoredMilliseconds( 10, "WTGameStart", this, EventArgs.Empty));
			}

			if (inp.IsKeyPressed(Keys.LButton))
			{
				// A click only acts when the cursor is over a row.
				if (overMapNum >= 0)
				{
					int lastSelectedMap = mapNum;
					mapNum = overMapNum;
                    selectedLevel = mapNum;
					// A first click on another row only selects it; clicking the current row again
					// also launches it.
					if (lastSelectedMap != mapNum)
					{
						_controller.StartEvent("WTLevelSelect", this, IntegerEventArgs.Send(mapNum));
					}
					else
					{
						// The row may have been chosen with W/S, which selects no level.
						_controller.StartEvent("WTLevelSelect", this, IntegerEventArgs.Send(mapNum));
						_controller.AddToOperativeStore(this,
						                                StoredEventEventArgs.Stored("WTMapsViewEnd", this, EventArgs.Empty));
						_controller.AddToStore(this, StoredEventEventArgs.StoredMilliseconds( 10, "WTGameStart", this, EventArgs.Empty));
					}
				}
			}
		}

        void SelectMapNext()
        {
            mapNum += 1;
            // Wraps around: with 5 maps, index 4 becomes 5 and then 0.
            if (mapNum > WTModule.Maps.Count - 1) mapNum = 0;
        }

        void SelectMapPrev()
        {
            mapNum -= 1;
            // Stepping back from the first map goes to the last one.
            if (mapNum < 0) mapNum = WTModule.Maps.Count - 1;
        }

		public override void Init(TVisualizationProvider visualizationProvider)
		{
			height = visualizationProvider.CanvasHeight;
			width = visualizationProvider.CanvasWidth;
		}

		#region drawing

        /// <summary>
        /// Shows only the minutes and seconds parts, so 1:02:05 prints as "02:05".
        /// </summary>
        string GetTimePart(TimeSpan ts)
        {
            string timeMinutes = ts.Minutes.ToString().PadLeft(2, '0');
            string timeSeconds = ts.Seconds.ToString().PadLeft(2, '0');
            return (timeMinutes + ":" + timeSeconds);
        }

		protected override void DrawObject(TVisualizationProvider visualizationProvider, TView view)
		{
			visualizationProvider.SetColor(255, 255, 255, 255);
			visualizationProvider.SetBackgroundColor(0, 30, 0, 255);


			int yN = 100;

		    bool unplayedShown = false;

			foreach (WTMapInfo info in WTModule.Maps)
			{
				yN += 20;

			    // Maps with a best time are grey, the first unplayed map is white, and later
			    // unplayed maps are dark grey.
			    if (info.MapTimeBest > TimeSpan.Zero)
			    {
                    visualizationProvider.SetColor(180, 180, 180, 255);
			    }else
			    {
			        if (!unplayedShown)
			        {
			            visualizationProvider.SetColor(255, 255, 255, 255);
			        }else
			        visualizationProvider.SetColor(105, 105, 105, 255);
			        unplayedShown = true;
			    }
                visualizationProvider.Print(590, yN, info.MapName);

				visualizationProvider.Print(30, yN, info.FileNum.ToString().PadLeft(2));
				visualizationProvider.Print(50, yN, info.MapScore.ToString().PadLeft(5));

                visualizationProvider.Print(100, yN,
                                            " G " + GetTimePart(info.MapTimeGold));
				
				visualizationProvider.Print(190, yN, info.MapTimeGoldScore.ToString().PadLeft(4));
                visualizationProvider.Print(230, yN,
                                            " S " + GetTimePart(info.MapTimeSylver));
				
				visualizationProvider.Print(310, yN, info.MapTimeSylverScore.ToString().PadLeft(4));
                visualizationProvider.Print(350, yN,
                                            " B " + GetTimePart(info.MapTimeBronze));
				
				visualizationProvider.Print(445, yN, info.MapTimeBronzeScore.ToString().PadLeft(4));
                visualizationProvider.Print(500, yN,
                                            " P " + GetTimePart(info.MapTimeBest));


			    // Highlighting compares list indices with FileNum - 1, so a map's FileNum is taken
			    // as its 1-based position in the list.
			    if (mapNum == (info.FileNum - 1))
			    {
			        visualizationProvider.Line(15, yN + 20, 990, yN + 20);
			        int markX = 30;
			        int markWidth = 20;
			        // Each underline matches the x position and width of a printed column: 0 the
			        // file number at 30, 1 the score at 50, 2 the gold time at 100, and so on up
			        // to 7, the bronze score at 445.
			        switch (columnNum)
			        {
			            case 1: markX = 50; markWidth = 50; break;
			            case 2: markX = 100; markWidth = 90; break;
			            case 3: markX = 190; markWidth = 40; break;
			            case 4: markX = 230; markWidth = 90; break;
			            case 5: markX = 310; markWidth = 40; break;
			            case 6: markX = 350; markWidth = 90; break;
			            case 7: markX = 445; markWidth = 40; break;
			        }
			        visualizationProvider.SetColor(100, 255, 100, 255);
			        visualizationProvider.Line(markX, yN + 17, markX + markWidth, yN + 17);
			        visualizationProvider.SetColor(255, 255, 255, 255);
			    }
                visualizationProvider.SetColor(Color.White);
			    if (overMapNum == info.FileNum-1)
			    {
			        
                    // A low alpha value makes the hover box a faint highlight over the row text.
                    visualizationProvider.SetColor(150, 150, 150, 50);

                    visualizationProvider.Box(23, yN + 5, 954 , 12);
			    }
                if (selectedLevel == info.FileNum - 1)
			    {
                    visualizationProvider.SetColor(Color.White);
                    visualizationProvider.Print(15, yN, "*");
			    }
			    


			}
            visualizationProvider.SetColor(Color.White);

            visualizationProvider.Print(350, height - 160, (mapNum + 1) + ". " + WTModule.Maps[mapNum].MapName);

            List<string> infoSt = new List<string>();
            string[] msgs = new string[] { WTModule.Maps[mapNum].MapDescription };
            foreach (string msg in msgs)
            {
                string msg2 = msg;
                // Same wrap rule as in the shop: cut at the last space within 40 characters, or at
                // 40 characters when they hold no space.
                while(msg2.Length > 40)
                {
                    string cut = msg2.Substring(0, 40);
                    int space = cut.LastIndexOf(" ");
                    if (space >= 0) cut = cut.Substring(0, space);
                    infoSt.Add(cut);
                    msg2 = msg2.Substring(space >= 0 ? cut.Length+1 : cut.Length);
                }
                infoSt.Add(msg2);
            }
            // The text is green with the best time when one is recorded, and red otherwise.
            string readyState = "Уровень не пройден";
		    TimeSpan bestTime = WTModule.Maps[mapNum].MapTimeBest;
            if (bestTime > TimeSpan.Zero)
            {
                readyState = "Время прохождения " + GetTimePart(bestTime);
                visualizationProvider.SetColor(Color.LawnGreen);
            }else
                visualizationProvider.SetColor(Color.Red);
            visualizationProvider.Print(350, height - 180, readyState);

            visualizationProvider.SetColor(Color.Silver);
            int m = 0;
            foreach (string s in infoSt)
            {
                m++;
                // Description lines are 15 pixels apart, starting just below the map name at
                // height - 160: the first line is at height - 145.
                visualizationProvider.Print(350, height - 160 + m * 15, s);
            }


			// Only the key help is shown; mouse use is not listed.
			string help = "Помощь " + "WASD Enter(запуск выбранного уровня) Esc";
			visualizationProvider.SetColor(Color.White);
			visualizationProvider.Print(20, height - 20, help);
		}

		#endregion
	}
}
