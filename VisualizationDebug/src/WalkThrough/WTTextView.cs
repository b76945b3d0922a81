/*
 * Keeps a list of timed text lines fed by WTTextViewAdd and WTTextViewAddTo events and prints them
 * at the top left. A new line is inserted at the top and shifts the offsets of older lines by -16.
 * A continuation is placed after the latest new line and copies its display time. WTTextViewShow
 * switches drawing on or off, and lines whose TimeToView is below 1 are removed after each draw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Base;
using Base.Controller;
using Base.Controller.Events;
using Base.View;

namespace VisualizationDebug.WalkThrough
{
    class WTTextView : TViewObject
    {
        TController _controller;

        public WTTextView(TController controller) : base(controller) {
            _controller = controller;
            _controller.AddEventHandler("WTTextViewAdd", TextViewAddEH);
            _controller.AddEventHandler("WTTextViewAddTo", TextViewAddToEH);
            _controller.AddEventHandler("WTTextViewShow", TextViewShowEH);
        }

        public override void ClearLinks()
        {
            _controller.RemoveEventHandler("WTTextViewAdd", TextViewAddEH);
            _controller.RemoveEventHandler("WTTextViewAddTo", TextViewAddToEH);
            _controller.RemoveEventHandler("WTTextViewShow", TextViewShowEH);
            _controller = null;
        }

        void TextViewShowEH(object sender, EventArgs e)
        {
            BooleanEventArgs b = e as BooleanEventArgs;
            if (b != null) showed = b.b; 
        }
        void TextViewAddToEH(object sender, EventArgs e) { TextViewAdd(e as WTTextViewEventArgs, true); }
        void TextViewAddEH(object sender, EventArgs e) { TextViewAdd(e as WTTextViewEventArgs, false); }

        // есть ли текст на экране
        bool showed = true;

        List<WTTextViewLine> _lines = new List<WTTextViewLine>();
        
        // данные последнего блока
        WTTextViewLine oldLine = null;
        /// <summary>
        /// oldLine is the latest new line and lastLine the one before it. A continuation goes in at
        /// lastLine's index, right after oldLine, or at the end when lastLine is not in the list.
        /// </summary>
        WTTextViewLine lastLine = null;

        void TextViewAdd(WTTextViewEventArgs ea, bool continued)
        {
            WTTextViewLine line = null;
            int index = 0;
            if (continued)
            {
                // продолжение текста
                if (oldLine != null)
                {
                    // A continuation that arrives before any new line is dropped. Otherwise only
                    // its colour and text come from the event.
                    line = new WTTextViewLine(ea.Line.GetColor(), ea.Line.Msg, oldLine.TimeToView, true);

                    index = _lines.IndexOf(lastLine);
                    if (index < 0) _lines.Add(line);
                    else _lines.Insert(index, line);
                }
            }
            else
            {
                // новый текст
                lastLine = oldLine;
                line = ea.Line;
                oldLine = ea.Line;
                index = 0;
                
                _lines.Insert(index, line);

                for (int i = 0; i < _lines.Count; i++)
                {
                    // Index 0 is skipped, so only lines that were already present get the offset
                    // change.
                    if (i > index) _lines[i].OffsetChange(-16);
                }
            }
        }

        protected override void DrawObject(TVisualizationProvider visualizationProvider, TView view)
        {
            if (!showed) return;
            int x = 10;
            int y = 50;
            foreach (WTTextViewLine line in _lines)
            {
                visualizationProvider.SetColor(line.GetColor());
                if (!line.Continued)
                {
                    // Each new line advances 16 pixels from y = 50 before its own offset is added.
                    // Continued lines don't advance y and are printed with the position-less Print
                    // overload after two spaces.
                    y += 16;
                    visualizationProvider.Print(x, y + line.Offset(), line.Msg);
                }
                else
                {
                    visualizationProvider.Print("  " + line.Msg);
                }
            }
            // удаление просмотренного
            visualizationProvider.SetColor(Color.White);
            // Expired lines are collected first and removed afterwards, because removing from a
            // List inside its own foreach throws.
            List<WTTextViewLine> delLines = new List<WTTextViewLine>();
            foreach (WTTextViewLine line in _lines)
            {
                if (line.TimeToView < 1) delLines.Add(line);
            }
            foreach (WTTextViewLine line in delLines)
            {
                _lines.Remove(line);
            }


        }
    }
}
